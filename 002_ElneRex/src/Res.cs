using ElneRex.Models;

namespace ElneRex
{
    /// <summary>
    /// Names and places of the publisher resources L10NResource loads, and the lookups the
    /// resource converters make through it.
    /// </summary>
    public class Res
    {
        public const string ResString_ = "string";
        public const string ResObject_ = "object";
        public const string PUBLISHER_RESOURCES_PATH = "Resources\\Publishers\\";
        public const string RESOURCE_FILE_NAME = ".Resources.dll";
        public const string PUBLISHER_RESOURCE_CLASS_PATH = "Resources.Strings";
        public const string IMAGE_FOLDER = "\\Images";
        public const string DEFAULT_IMAGE_PATH = "\\Images\\";
        public static readonly string[] ImageFileExtensions = { ".png", ".jpg" };

        public static Res Instance { get; } = new Res();

        /// <summary>The active publisher's text for the key.</summary>
        public static object GetResource(string key)
        {
            return L10NResource.Instance[ResString_, key];
        }

        /// <summary>The image file of the active publisher named prefix + key.</summary>
        public string GetResource(string prefix, string key)
        {
            return L10NResource.Instance[ResObject_, prefix + key] as string;
        }
    }
}

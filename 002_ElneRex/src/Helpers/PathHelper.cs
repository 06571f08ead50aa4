using System.IO;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Checks the folders the user picks for a game's install and download.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>True for a rooted path without invalid characters whose drive exists.</summary>
        public static bool IsValidPath(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && path.IndexOfAny(Path.GetInvalidPathChars()) < 0
                && Path.IsPathRooted(path)
                && Directory.Exists(Path.GetPathRoot(path));
        }
    }
}

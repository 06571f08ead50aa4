using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace ElneRex.Helpers
{
    using System.Reflection;

    public static class GameCatalogLoader
    {
        public static Stream GetStream()
        {
            // The resource URI is built from the executing assembly's name and version, so
            // renaming or re-versioning the assembly changes the path looked up.
            string[] uriParts = new string[5];
            uriParts[0] = "[uri-prefix]";
            uriParts[1] = Assembly.GetExecutingAssembly().GetName().Name;
            uriParts[2] = "[version-separator]";
            uriParts[3] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            uriParts[4] = "[catalog-path]";

            var streamResourceInfo = Application.GetResourceStream(new Uri(string.Concat(uriParts), UriKind.RelativeOrAbsolute));
            // Returns null when the resource is not found; callers must check before reading.
            if (null == streamResourceInfo)
            {
                return null;
            }

            return streamResourceInfo.Stream;
        }

        /// <summary>
        /// Gives the game-info service the groups of the shipped catalogue (StreamLoader's Game
        /// resource) once, while it holds none.
        /// </summary>
        public static void LoadShippedGroups()
        {
            if (GameInfoService.GameInfoManager.Instance.GameGroups.Count == 0)
                GameInfoService.GameInfoManager.Instance.GameGroups = Read(StreamLoader.GetGameStream());
        }

        /// <summary>The game groups of a catalogue: a JSON list of groups, each with its games, its first game main,
        /// shown and selected (as the locator's groups); none without a stream.</summary>
        public static System.Collections.Generic.IList<Fenberia.Data.GameGroup> Read(Stream stream)
        {
            if (stream == null)
                return new System.Collections.Generic.List<Fenberia.Data.GameGroup>();
            System.Collections.Generic.List<Fenberia.Data.GameGroup> groups;
            using (var reader = new StreamReader(stream))
                groups = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Fenberia.Data.GameGroup>>(reader.ReadToEnd());
            foreach (var group in groups)
                group.MainGame = group.DisplayGame = group.SelectedGame = group.Games.FirstOrDefault();
            return groups;
        }
    }
}

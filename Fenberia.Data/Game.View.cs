using System.Collections.Generic;

namespace Fenberia.Data
{
    /// <summary>
    /// What the main window shows of a game: its icons and the page it links to.
    /// </summary>
    public partial class Game
    {
        public string Icon { get; set; }

        /// <summary>The icon for high-resolution screens.</summary>
        public string IconHigh { get; set; }

        /// <summary>The page the game's card opens.</summary>
        public string Link { get; set; }

        /// <summary>The game's menu: the web pages the launcher shows for it.</summary>
        public IList<MenuItem> MenuItems { get; set; } = new List<MenuItem>();

        /// <summary>Files and folders to delete from the install folder.</summary>
        public IList<Models.Games.Game.DeleteFileInfo> DeleteFileInfo { get; set; }
    }
}

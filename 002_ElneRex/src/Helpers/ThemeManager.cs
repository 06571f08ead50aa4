using System;
using System.IO;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Finds the theme images of each game: under the themes folder, one folder per game key.
    /// </summary>
    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new ThemeManager();

        /// <summary>The themes folder; the program's Resources\Themes unless set otherwise.</summary>
        public string ThemeFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Themes");

        public string GetBackgroundImagePath(string imageName, string key)
        {
            return Path.Combine(ThemeFolder, key ?? string.Empty, imageName);
        }
    }
}

namespace ElneRex.Settings
{
    /// <summary>
    /// Per-game settings record. GameId and Language start null and Is32Bit starts false, so a
    /// fresh instance carries only defaults.
    /// </summary>
    public class GameSetting
    {
        private string _gameId;
        private string _language;
        private bool _is32Bit;

        public GameSetting() { }

        /// <summary>The folder a game's patches are downloaded to: its code under the download path.</summary>
        public static string GetPatchPath(string gameCode)
        {
            return System.IO.Path.Combine(AppSettings.DownloadPath, gameCode);
        }

        public string GameId
        {
            get { return _gameId; }
            set { _gameId = value; }
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        public bool Is32Bit
        {
            get { return _is32Bit; }
            set { _is32Bit = value; }
        }

        /// <summary>True when the language was chosen for the game (install dialog), not taken from the launcher's.</summary>
        public bool IsLanguageChanged { get; set; }
    }
}

namespace Fenberia.Data
{
    /// <summary>
    /// The names the MPlayer agent link and the self update read a game by.
    /// </summary>
    public partial class Game
    {
        /// <summary>The launcher the game belongs to.</summary>
        public Launcher Launcher { get; set; }

        /// <summary>A game in service.</summary>
        public bool IsEnabled => ServiceEnable;

        /// <summary>The app id the agent names the game by.</summary>
        public string Key => AppId;

        /// <summary>The game service: the game's id.</summary>
        public string GetValue() => GameId;
    }
}

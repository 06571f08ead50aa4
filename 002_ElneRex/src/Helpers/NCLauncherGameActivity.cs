namespace ElneRex.Helpers
{
    /// <summary>
    /// Activity names the running-game monitor logs when a game starts and when its process ends.
    /// </summary>
    public static class NCLauncherGameActivity
    {
        public const string GameStart = nameof(GameStart);
        public const string GameStop = nameof(GameStop);
    }
}

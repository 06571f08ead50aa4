namespace Fenberia.Data
{
    /// <summary>The values the launcher passes to a game on its command line.</summary>
    public class ExecuteArguments
    {
        /// <summary>"host:port" of the launcher's service.</summary>
        public string Host { get; set; }

        public string Mode { get; set; }

        public string Token { get; set; }

        public string ServiceNetwork { get; set; }

        public string PlayKey { get; set; }

        public string ProductId { get; set; }

        public string LauncherVersion { get; set; }

        public string Language { get; set; }

        public string ServerId { get; set; }
    }
}

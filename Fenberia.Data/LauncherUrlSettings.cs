namespace Fenberia.Data
{
    /// <summary>Pages named by the launcher data.</summary>
    public class LauncherUrlSettings
    {
        public string HomeUrl { get; set; }

        /// <summary>The page that creates an account (sign-in window).</summary>
        public string SignUpUrl { get; set; }

        /// <summary>The page that finds a forgotten account (sign-in window).</summary>
        public string FindAccountUrl { get; set; }
    }
}

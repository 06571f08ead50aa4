namespace ElneRex
{
    /// <summary>
    /// Paths of a game's local installation.
    /// </summary>
    public class LocalPathProvider
    {
        public LocalPathProvider(string installPath)
        {
            InstallPath = installPath;
        }

        public string InstallPath { get; }
    }
}

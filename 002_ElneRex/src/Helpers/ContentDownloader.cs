namespace ElneRex
{
    /// <summary>
    /// Downloads launcher content for a service; holds what it was created with.
    /// </summary>
    public class ContentDownloader
    {
        public ContentDownloader(string serviceName, string rootPath, string version, string hardwareId, string requester)
        {
            ServiceName = serviceName;
            RootPath = rootPath;
            Version = version;
            HardwareId = hardwareId;
            Requester = requester;
        }

        public string ServiceName { get; }

        public string RootPath { get; }

        public string Version { get; }

        public string HardwareId { get; }

        public string Requester { get; }
    }
}

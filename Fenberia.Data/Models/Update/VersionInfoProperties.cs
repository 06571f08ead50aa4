namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// Values to write into the [VersionInfo] section of a game's VersionInfo ini; null or empty
    /// values are left as they are.
    /// </summary>
    public class VersionInfoProperties
    {
        public string VersionInfo { get; } = "VersionInfo";
        public string GlobalVersion { get; set; }
        public string DownloadIndex { get; set; }
        public string DownloadLevel { get; set; }
        public string LocalLevel { get; set; }
        public string LanguagePackage { get; set; }
    }
}

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// One game file of a version: its path in the install folder, size, SHA-1 and level.
    /// </summary>
    public class FileInfo
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string FileHash { get; set; }
        public int FileLevel { get; set; }
    }
}

using System.Collections.Generic;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// One downloadable packed file of a version's Patch folder: a full file or a delta
    /// ("name.dlt"), LZMA-packed, maybe split into parts (ChildFileList).
    /// </summary>
    public class PatchInfo
    {
        public string FileName { get; set; }
        /// <summary>
        /// Path of the packed file inside the Patch folder, e.g. "data\a.bin.zip".
        /// </summary>
        public string PackedFileName { get; set; }
        public long FileSize { get; set; }
        public string FileHash { get; set; }
        public UpdateFileLevel UpdateType { get; set; }
        public int FileSeparatedCount { get; set; } = 1;
        public List<PatchInfo> ChildFileList { get; } = new List<PatchInfo>();
    }
}

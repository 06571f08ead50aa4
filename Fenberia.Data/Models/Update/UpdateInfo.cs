using System.Collections.Generic;
using System.Linq;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// The update from one version to the next: both file maps, the new patch map, the jobs by
    /// level (and removals under RemovedInfoType), and the files to recover afterwards.
    /// </summary>
    public class UpdateInfo
    {
        private readonly Dictionary<string, UpdateFileInfo> _RecoverList = new Dictionary<string, UpdateFileInfo>();

        public int OldGlobalVersion { get; set; }
        public int NewGlobalVersion { get; set; }
        public FileInfoMap OldFileInfoMap { get; set; }
        public FileInfoMap NewFileInfoMap { get; set; }
        public PatchInfoMap NewPatchInfoMap { get; set; }

        public Dictionary<int, List<UpdateFileInfo>> UpdateInfoMap { get; } = new Dictionary<int, List<UpdateFileInfo>>
        {
            { (int)UpdateInfoType.RemovedInfoType, new List<UpdateFileInfo>() },
            { (int)UpdateInfoType.NormalInfoType, new List<UpdateFileInfo>() }
        };

        /// <summary>
        /// A file added twice is recovered once, with the later job.
        /// </summary>
        public void AddRecoverList(string fileName, UpdateFileInfo updateFileInfo)
        {
            lock (_RecoverList)
            {
                _RecoverList[fileName] = updateFileInfo;
            }
        }

        public List<UpdateFileInfo> GetRecoverList()
        {
            lock (_RecoverList)
            {
                return _RecoverList.Values.ToList();
            }
        }
    }
}

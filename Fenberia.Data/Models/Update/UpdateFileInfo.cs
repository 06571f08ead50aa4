using System.Collections.Generic;
using System.Linq;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// One job of an update list: which game file it brings, and which packed file to download
    /// for it from the repository.
    /// </summary>
    public class UpdateFileInfo
    {
        /// <summary>
        /// A file known only from a file map (nothing to download), e.g. one to remove.
        /// </summary>
        public UpdateFileInfo(FileInfo fileInfo)
        {
            FileName = fileInfo.FileName;
            FileSize = fileInfo.FileSize;
            FileHash = fileInfo.FileHash;
            FileLevel = fileInfo.FileLevel;
        }

        /// <summary>
        /// Without a file map entry the packed file's own size and hash stand for the file.
        /// </summary>
        public UpdateFileInfo(FileInfo fileInfo, PatchInfo patchInfo, UpdateFileType updateFileType, string address, string gameId, int globalVersion)
        {
            FileName = fileInfo?.FileName ?? patchInfo.FileName;
            FileSize = fileInfo?.FileSize ?? patchInfo.FileSize;
            FileHash = fileInfo?.FileHash ?? patchInfo.FileHash;
            FileLevel = fileInfo?.FileLevel ?? 0;
            UpdateFileType = updateFileType;
            DestinationFilePath = patchInfo.PackedFileName;
            DownloadFileSize = patchInfo.FileSize;
            DownloadFileHash = patchInfo.FileHash;
            DownloadUrl = $"http://{address}/{gameId}/{globalVersion}/Patch/{patchInfo.PackedFileName?.Replace('\\', '/')}";
            CompressedCount = patchInfo.FileSeparatedCount;
            if (CompressedCount > 1)
            {
                ChildFileList.AddRange(patchInfo.ChildFileList.Select(x => new UpdateFileInfo(fileInfo, x, updateFileType, address, gameId, globalVersion) { CompressedCount = CompressedCount }));
            }
        }

        public string FileName { get; }
        public long FileSize { get; }
        public string FileHash { get; }
        public int FileLevel { get; }
        public UpdateFileType UpdateFileType { get; set; }
        public string DestinationFilePath { get; }
        public long DownloadFileSize { get; }
        public string DownloadFileHash { get; }
        public string DownloadUrl { get; }
        public int CompressedCount { get; private set; }
        public List<UpdateFileInfo> ChildFileList { get; } = new List<UpdateFileInfo>();
    }
}

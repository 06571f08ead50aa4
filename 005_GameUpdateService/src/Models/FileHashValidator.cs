using System.Collections.Generic;
using System.IO;
using GameUpdateService.Helpers;

namespace GameUpdateService.Models
{
    /// <summary>
    /// 파일 해시 검증 클래스
    /// </summary>
    public static class FileHashValidator
    {
        /// <summary>
        /// 파일 해시를 검증합니다.
        /// </summary>
        /// <param name="fileInfo">파일 정보(파일 경로, 해시값)</param>
        /// <returns>검증 유무</returns>
        public static bool ValidateFileHashes(KeyValuePair<string, string> fileInfo)
        {
            // The key is a file path and the value an expected hash. A null in either one fails.
            if (fileInfo.Key == null || fileInfo.Value == null)
                return false;

            if (File.Exists(fileInfo.Key) == false)
                return false;

            // I/O errors while hashing are logged and reported as a failed check.
            if (FilePatchHelper.EqualsFileHash(fileInfo.Key, fileInfo.Value) == false)
                return false;

            return true;
        }
    }
}

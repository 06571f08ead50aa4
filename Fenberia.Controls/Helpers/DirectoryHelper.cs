using System;
using System.IO;

namespace Fenberia.Controls.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Creates the file (empty) and any folders above it; false when that fails.
        /// </summary>
        public static bool CreateDirectoryWithFile(string filePath)
        {
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                using (new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it, read-only files included; a missing folder is
        /// no error.
        /// </summary>
        public static bool DeleteDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    return true;
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}

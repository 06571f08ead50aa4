using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// A version's packed files, read from its PatchFileInfo file: one tab-separated line per
    /// packed file, "name, packed name, size, SHA-1, type, part count". A file split into parts
    /// has its parts on the following lines under the same name.
    /// </summary>
    public class PatchInfoMap
    {
        private readonly Dictionary<string, PatchInfo> _Map = new Dictionary<string, PatchInfo>(StringComparer.OrdinalIgnoreCase);

        public FileInfoMapError ParseInfoMap(string path)
        {
            if (!File.Exists(path))
                return FileInfoMapError.FileNotFound;

            _Map.Clear();
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Length == 0)
                    continue;
                var fields = line.Split('\t');
                if (fields.Length != 6 || !long.TryParse(fields[2], NumberStyles.None, CultureInfo.InvariantCulture, out var size) ||
                    !int.TryParse(fields[4], NumberStyles.None, CultureInfo.InvariantCulture, out var type) ||
                    !int.TryParse(fields[5], NumberStyles.None, CultureInfo.InvariantCulture, out var count))
                    return FileInfoMapError.InvalidFormat;

                var info = new PatchInfo { FileName = fields[0], PackedFileName = fields[1], FileSize = size, FileHash = fields[3], UpdateType = (UpdateFileLevel)type, FileSeparatedCount = count };
                if (_Map.TryGetValue(fields[0], out var parent) && parent.FileSeparatedCount > 1)
                    parent.ChildFileList.Add(info);
                else
                    _Map[fields[0]] = info;
            }
            return FileInfoMapError.Success;
        }

        public List<KeyValuePair<string, PatchInfo>> GetList() => _Map.ToList();

        public FileInfoMapError Find(string fileName, out PatchInfo patchInfo)
        {
            if (fileName != null && _Map.TryGetValue(fileName, out patchInfo))
                return FileInfoMapError.Success;
            patchInfo = null;
            return FileInfoMapError.NotFoundError;
        }
    }
}

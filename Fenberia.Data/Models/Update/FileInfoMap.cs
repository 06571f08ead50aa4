using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// A version's file list, read from its FileInfoMap file: one tab-separated line per file,
    /// "name, size, SHA-1, level"; names are found regardless of case.
    /// </summary>
    public class FileInfoMap
    {
        protected readonly Dictionary<string, FileInfo> _Map = new Dictionary<string, FileInfo>(StringComparer.OrdinalIgnoreCase);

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
                if (fields.Length != 4 || !long.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out var size) ||
                    !int.TryParse(fields[3], NumberStyles.None, CultureInfo.InvariantCulture, out var level))
                    return FileInfoMapError.InvalidFormat;
                _Map[fields[0]] = new FileInfo { FileName = fields[0], FileSize = size, FileHash = fields[2], FileLevel = level };
            }
            return FileInfoMapError.Success;
        }

        public List<KeyValuePair<string, FileInfo>> GetList() => _Map.ToList();

        public FileInfoMapError Find(string fileName, out FileInfo fileInfo)
        {
            if (fileName != null && _Map.TryGetValue(fileName, out fileInfo))
                return FileInfoMapError.Success;
            fileInfo = null;
            return FileInfoMapError.NotFoundError;
        }
    }
}

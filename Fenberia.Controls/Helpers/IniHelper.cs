using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fenberia.Controls.Helpers
{
    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of an ini file.
    /// </summary>
    public static class IniHelper
    {
        private static readonly object Locker = new object();

        /// <summary>
        /// string.Empty when the file, section or key is missing.
        /// </summary>
        public static string ReadIniFile(string section, string key, string filePath)
        {
            lock (Locker)
            {
                if (!File.Exists(filePath))
                    return string.Empty;

                var inSection = false;
                foreach (var raw in File.ReadAllLines(filePath))
                {
                    var line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                        continue;
                    }

                    var pos = line.IndexOf('=');
                    if (inSection && pos > 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(pos + 1).Trim();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the key's value, or adds the key (and its section) when missing.
        /// </summary>
        public static bool WriteIniFile(string section, string key, string value, string filePath)
        {
            lock (Locker)
            {
                try
                {
                    var lines = File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath)) : new List<string>();
                    var sectionAt = -1;
                    var insertAt = -1;
                    for (var i = 0; i < lines.Count; i++)
                    {
                        var line = lines[i].Trim();
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            if (sectionAt >= 0)
                                break;
                            if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                                sectionAt = insertAt = i;
                            continue;
                        }

                        if (sectionAt < 0)
                            continue;
                        if (line.Length > 0)
                            insertAt = i;
                        var pos = line.IndexOf('=');
                        if (pos > 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            lines[i] = $"{key}={value}";
                            return Write(filePath, lines);
                        }
                    }

                    if (sectionAt < 0)
                    {
                        lines.Add($"[{section}]");
                        insertAt = lines.Count - 1;
                    }
                    lines.Insert(insertAt + 1, $"{key}={value}");
                    return Write(filePath, lines);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        private static bool Write(string filePath, List<string> lines)
        {
            // Opened without truncating-recreate so a hidden file keeps its attributes.
            using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                stream.SetLength(0);
                foreach (var line in lines)
                    writer.WriteLine(line);
            }
            return true;
        }
    }
}

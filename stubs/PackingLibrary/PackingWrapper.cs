// Stand-in for the native game packing library (PackingLibrary.PackingWrapper): keeps one archive as
// <name>.idx (index type, then name/offset/size per entry) and <name>.pak (the data) in the working folder,
// and unpacks gzip / brotli downloads through System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace PackingLibrary
{
    public unsafe class PackingWrapper
    {
        public delegate void ProgressExecutor(int current, int total);
        public delegate void ExceptionInfo(string info);

        private class Entry
        {
            public long Offset;
            public int Size;
        }

        private ReadTypeInDll m_readType;
        private string m_indexPath;
        private string m_packPath;
        private int m_indexType;
        private Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
        private List<string> m_order = new List<string>();
        private ProgressExecutor m_progress;
        private ExceptionInfo m_exception;

        public void SetReadType(ReadTypeInDll readType)
        {
            m_readType = readType;
        }

        public void SetProgressExecutor(ProgressExecutor executor)
        {
            m_progress = executor;
        }

        public void SetExceptionProcessor(ExceptionInfo processor)
        {
            m_exception = processor;
        }

        public void InitializeManager(void* workingPath, void* fileName)
        {
            string basePath = Marshal.PtrToStringAnsi((IntPtr)workingPath) + Marshal.PtrToStringAnsi((IntPtr)fileName);
            m_indexPath = basePath + ".idx";
            m_packPath = basePath + ".pak";
            m_entries.Clear();
            m_order.Clear();
            m_indexType = 0;
            if (!File.Exists(m_indexPath))
                return;
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(m_indexPath)))
                {
                    m_indexType = reader.ReadInt32();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string name = reader.ReadString();
                        Put(name, new Entry { Offset = reader.ReadInt64(), Size = reader.ReadInt32() });
                    }
                }
            }
            catch (Exception e)
            {
                Report("index read failed : " + e.Message);
            }
        }

        public int GetIndexType()
        {
            return m_indexType;
        }

        // Index types as the launcher numbers them: 3 = extended, 4 = remaster.
        public bool TransformExtendedIndexType()
        {
            m_indexType = 3;
            return true;
        }

        public bool TransformRemasterIndexType()
        {
            m_indexType = 4;
            return true;
        }

        public bool AddElement(void* filePath, bool overwrite)
        {
            string path = Marshal.PtrToStringAnsi((IntPtr)filePath);
            return Add(path, Path.GetFileName(path), overwrite);
        }

        public bool AddElement(void* filePath, void* fileName, bool overwrite)
        {
            return Add(Marshal.PtrToStringAnsi((IntPtr)filePath), Marshal.PtrToStringAnsi((IntPtr)fileName), overwrite);
        }

        public bool RemoveFile(void* fileName)
        {
            string name = Marshal.PtrToStringAnsi((IntPtr)fileName);
            m_order.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return m_entries.Remove(name);
        }

        // Rewrites the pack with only the live entries, in index order.
        public void OptimizePack()
        {
            string tempPath = m_packPath + ".tmp";
            try
            {
                using (var source = File.Exists(m_packPath) ? File.OpenRead(m_packPath) : null)
                using (var target = File.Create(tempPath))
                {
                    for (int i = 0; i < m_order.Count; i++)
                    {
                        Entry entry = m_entries[m_order[i]];
                        byte[] data = new byte[entry.Size];
                        source.Position = entry.Offset;
                        source.ReadExactly(data, 0, data.Length);
                        entry.Offset = target.Position;
                        target.Write(data, 0, data.Length);
                        m_progress?.Invoke(i + 1, m_order.Count);
                    }
                }
                File.Move(tempPath, m_packPath, true);
            }
            catch (Exception e)
            {
                File.Delete(tempPath);
                Report("optimize failed : " + e.Message);
            }
        }

        public bool WriteIndex()
        {
            try
            {
                using (var writer = new BinaryWriter(File.Create(m_indexPath)))
                {
                    writer.Write(m_indexType);
                    writer.Write(m_order.Count);
                    foreach (string name in m_order)
                    {
                        writer.Write(name);
                        writer.Write(m_entries[name].Offset);
                        writer.Write(m_entries[name].Size);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Report("index write failed : " + e.Message);
                return false;
            }
        }

        public void FinalizeCommander()
        {
            m_entries.Clear();
            m_order.Clear();
        }

        public static bool DecompressByGzipToFile(sbyte* destPath, sbyte* sourcePath)
        {
            return Decompress(destPath, sourcePath, s => new GZipStream(s, CompressionMode.Decompress));
        }

        public static bool DecompressByBrotliToFile(sbyte* destPath, sbyte* sourcePath)
        {
            return Decompress(destPath, sourcePath, s => new BrotliStream(s, CompressionMode.Decompress));
        }

        private static bool Decompress(sbyte* destPath, sbyte* sourcePath, Func<Stream, Stream> open)
        {
            try
            {
                using (var source = open(File.OpenRead(new string(sourcePath))))
                using (var target = File.Create(new string(destPath)))
                {
                    source.CopyTo(target);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Add(string path, string name, bool overwrite)
        {
            if (!overwrite && m_entries.ContainsKey(name))
                return false;
            try
            {
                byte[] data = File.ReadAllBytes(path);
                using (var pack = new FileStream(m_packPath, FileMode.Append, FileAccess.Write))
                {
                    Put(name, new Entry { Offset = pack.Position, Size = data.Length });
                    pack.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                Report("add failed : " + name + " : " + e.Message);
                return false;
            }
        }

        private void Put(string name, Entry entry)
        {
            if (!m_entries.ContainsKey(name))
                m_order.Add(name);
            m_entries[name] = entry;
        }

        private void Report(string message)
        {
            m_exception?.Invoke(message);
        }
    }
}

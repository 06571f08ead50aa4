/*
 * Holds the metadata and receive progress of the one file currently being downloaded, and turns
 * the finished compressed file into the final one. Setters are filled field by field as the header
 * arrives. SetFileSize restarts the byte count. IsFinishedDownload adds each chunk; once the count
 * reaches the size exactly, it decompresses the file stored under the compressed name into the
 * plain name and deletes the compressed copy.
 */
using System;
using System.IO;

namespace PRIRAVIO.Lineage1
{
    class CurrentDownloadFile
    {
        private CompressMethod m_compressMethod;
        private string m_name;
        private int m_nameLength;
        private int m_fileSize;
        private int m_timestamp;
        private int m_currentReceiveFileSize;
        /// <summary>
        /// Prefix for every path built here; names are appended to it by plain concatenation, so it
        /// must already end in a separator.
        /// </summary>
        private string m_workingPath;

        public CurrentDownloadFile(string workingPath)
        {
            m_workingPath = workingPath;
        }

        public CompressMethod GetCompressMethod()
        {
            return m_compressMethod;
        }

        public void SetCompressMethod(CompressMethod method)
        {
            m_compressMethod = method;
        }

        public string GetCompressedFileName()
        {
            // The on-disk name while downloading: "a/b.txt" becomes "a/b.txt.gz" for GZIP and
            // "a/b.txt.bro" for BROTLI, while NONE keeps the plain name.
            switch(m_compressMethod)
            {
                case CompressMethod.GZIP:
                    return m_name + ".gz";
                case CompressMethod.BROTLI:
                    return m_name + ".bro";
                default:
                    return m_name;
            }
        }

        public string GetFileName()
        {
            return m_name;
        }

        public void SetFileName(string name)
        {
            m_name = name;
        }

        public int GetNameLength()
        {
            return m_nameLength;
        }

        public void SetNameLength(int length)
        {
            m_nameLength = length;
        }

        public int GetFileSize()
        {
            return m_fileSize;
        }

        public int GetRemainFileSize()
        {
            // Example: with a size of 100000 and 65536 bytes received, 34464 bytes remain.
            return m_fileSize - m_currentReceiveFileSize;
        }

        public void SetFileSize(int size)
        {
            m_fileSize = size;
            m_currentReceiveFileSize = 0;
        }

        public int GetTimestamp()
        {
            return m_timestamp;
        }

        public void SetTimestamp(int timestamp)
        {
            m_timestamp = timestamp;
        }

        /// <summary>
        /// This has a side effect: it adds size to the received count before comparing, so each
        /// chunk must be passed exactly once. Only an exact match with the file size triggers
        /// decompression, and any exception from it reaches the caller.
        /// </summary>
        public bool IsFinishedDownload(int size)
        {
            m_currentReceiveFileSize += size;

            if(m_currentReceiveFileSize == m_fileSize)
            {
                DecompressFile();
                return true;
            }

            return false;
        }

        private void DecompressFile()
        {
            string decompressedFilePath = m_workingPath + m_name;
            // Clears attributes such as read-only on an existing output file so the decompression
            // can overwrite it; any failure in this step is ignored.
            try
            {
                if (File.Exists(decompressedFilePath))
                {
                    File.SetAttributes(decompressedFilePath, FileAttributes.Normal);
                }
            }
            catch (Exception)
            {
                // pass - never catched Exception
            }

            // The plain-name file is written before the compressed copy is deleted; with NONE
            // neither step runs.
            if (m_compressMethod == CompressMethod.GZIP)
            {
                string compressedFilePath = m_workingPath + GetCompressedFileName();
                PackingLibrary.DecompressByGzipToFile(decompressedFilePath, compressedFilePath);
                DeleteFile(compressedFilePath);
                return;
            }

            if (m_compressMethod == CompressMethod.BROTLI)
            {
                string compressedFilePath = m_workingPath + GetCompressedFileName();
                PackingLibrary.DecompressByBrotliToFile(decompressedFilePath, compressedFilePath);
                DeleteFile(compressedFilePath);
                return;
            }
        }

        private void DeleteFile(string path)
        {
            new FileInfo(path).Delete(); //should not throw error, if the path is wrong , because it was already checked
        }

        public enum CompressMethod { NONE = 0, GZIP, BROTLI }
    }
}

/*
 * Parses the update server's download stream as a state machine and saves each file under the
 * working folder. CalculateLengthToLoad tells how many bytes the current state needs, and Process
 * consumes that block. The stream is a four-byte file count, then for each file a compression
 * byte, a name length, the name, a four-byte size, the data in chunks of at most 32768 bytes, and
 * a four-byte timestamp. Per-file details live in a shared CurrentDownloadFile, which also
 * decompresses the finished file. Errors are reported through the network module and move the
 * state to HALT or CLOSE, for which zero bytes are requested.
 */
using System;
using System.IO;
using System.Text;
using static PRIRAVIO.Lineage1.ExceptionInfo;
using static PRIRAVIO.Lineage1.L1UpdateProvider;
using static PRIRAVIO.Lineage1.NetworkModule;

namespace PRIRAVIO.Lineage1
{
    class DownloadProcessor
    {
        private DownloadMode m_state;
        private int m_currentFileCount;
        /// <summary>
        /// Holds -1 until Initialize runs, then the count from the server's first answer.
        /// </summary>
        private int m_totalFileCount = -1;

        private NetworkModule m_network;
        private CurrentDownloadFile m_currentFile;
        /// <summary>
        /// Optional callback; while it is null, progress reports are skipped.
        /// </summary>
        private StatusProgress m_downloadPrgress;

        public DownloadProcessor(NetworkModule network)
        {
            m_network = network;
        }

        public void SetDownloadProgress(StatusProgress progress)
        {
            m_downloadPrgress = progress;
        }

        /// <summary>
        /// Must run before Process or CalculateLengthToLoad, since it creates the
        /// CurrentDownloadFile they use and rewinds the state to the file count.
        /// </summary>
        public void Initialize()
        {
            m_state = DownloadMode.COUNT_OF_FILES;
            m_currentFileCount = 0;
            m_totalFileCount = 0;
            m_currentFile = new CurrentDownloadFile(m_network.GetWorkingPath());
        }

        public DownloadMode GetState()
        {
            return m_state;
        }

        public int GetCurrentFileCount()
        {
            return m_currentFileCount;
        }

        public int GetTotalFileCount()
        {
            return m_totalFileCount;
        }

        public int GetCurrentTimestamp()
        {
            return m_currentFile.GetTimestamp();
        }

        public void SetCurrentTimestamp(int timestamp)
        {
            m_currentFile.SetTimestamp(timestamp);
        }

        public string GetCurrentFileName()
        {
            return m_currentFile.GetFileName();
        }

        public void Process(byte[] buffer, int receivedDataSize)
        {
            switch (m_state)
            {
                case DownloadMode.COUNT_OF_FILES:
                    ProcessCountOfFiles(buffer);
                    break;
                case DownloadMode.COMPRESSION_METHOD:
                    ProcessCompressMethod(buffer);
                    break;
                case DownloadMode.NAME_LENGTH:
                    ProcessNameLength(buffer);
                    break;
                case DownloadMode.NAME:
                    ProcessName(buffer);
                    break;
                case DownloadMode.FILE_SIZE:
                    ProcessFileSize(buffer);
                    break;
                case DownloadMode.FILE:
                    ProcessFile(buffer, receivedDataSize);
                    break;
                case DownloadMode.TIMESTAMP:
                    ProcessTimestamp(buffer);
                    break;
            }
        }

        private void ProcessCountOfFiles(byte[] buffer)
        {
            // A positive value means files follow and zero means nothing to download; a negative
            // value packs a protocol version and a server id.
            m_totalFileCount = NetworkUtil.ToInteger(buffer, 0);

            if (m_totalFileCount > 0)
            {
                m_network.PrintLog(string.Format("[Download start] count : {0}", m_totalFileCount));
                m_state = DownloadMode.COMPRESSION_METHOD;
            }
            else if (m_totalFileCount == 0)
            {
                m_state = DownloadMode.CLOSE;
            }
            else
            {
                // Example: -196610 negates to 0x30002, so the protocol version is 2 and the server
                // id is 3, and that pair halts below. With server id 0 the state stays
                // COUNT_OF_FILES, and the next four bytes are read as the count again.
                int receivedValue = -m_totalFileCount;
                int protocolVersion = receivedValue & 0xffff;
                m_network.SetServerId(receivedValue >> 16);

                //수동패치 기능이 포함된 빌드 (ex.L1Launcher_201708231739)부터 version 2이고, server id가 있으면 protocol mismatch 처리
                if ((protocolVersion >= 2) && m_network.GetServerId() != 0)
                {
                    string message = "Protocol Version : " + protocolVersion + "\nServer Id : " + m_network.GetServerId() +
                        "\nIt can't support this protocol version.";
                    m_network.SetServerId(0);
                    m_state = DownloadMode.HALT;
                    m_network.AddException(ExceptionCode.MISMATCH_PROTOCOL, message, ExceptionLevel.ERROR);
                    return;
                }

                m_state = DownloadMode.COUNT_OF_FILES;
            }
        }

        private void ProcessCompressMethod(byte[] buffer)
        {
            // ToByte yields a byte (see ProcessNameLength), so the value is 0 to 255. 0 maps to
            // BROTLI, 1 maps to GZIP, and anything higher halts.
            int compressType = NetworkUtil.ToByte(buffer);
            if (compressType > 1)
            {
                string message = "Compress Type : " + compressType + "\nIt can't support this Compress Type.";
                m_network.AddException(ExceptionCode.MISMATCH_PROTOCOL, message, ExceptionLevel.ERROR);
                m_state = DownloadMode.HALT;
                return;
            }
            m_currentFile.SetCompressMethod(compressType == 0 ? CurrentDownloadFile.CompressMethod.BROTLI : CurrentDownloadFile.CompressMethod.GZIP);
            m_state = DownloadMode.NAME_LENGTH;
            m_network.PrintDevLog(string.Format("compress method : {0}", m_currentFile.GetCompressMethod().ToString()));
        }

        private void ProcessNameLength(byte[] buffer)
        {
            // A single byte, so names are at most 255 bytes; the NAME state then reads exactly
            // this many bytes.
            byte fileNameLength = NetworkUtil.ToByte(buffer);

            m_currentFile.SetNameLength(fileNameLength);
            m_state = DownloadMode.NAME;

            m_network.PrintDevLog(string.Format("Name length : {0}", m_currentFile.GetNameLength()));
        }

        private void ProcessName(byte[] buffer)
        {
            string name = Encoding.UTF8.GetString(buffer);
            // Rejects names that resolve outside the working folder, such as ones climbing out
            // with "..", before any directory or file is touched.
            if (!IsInsideWorkingPath(m_network.GetWorkingPath() + name))
            {
                m_state = DownloadMode.HALT;
                m_network.AddException(ExceptionCode.FAIL_TO_CREATE_PATH, "invalid path : " + name, ExceptionLevel.ERROR);
                return;
            }
            m_currentFile.SetFileName(name);

            // If directory creation fails, the state is already CLOSE and the name step does not
            // advance to FILE_SIZE.
            if (CreateDirectoriesFromFilePath(m_network.GetWorkingPath() + name))
            {
                // ProcessFile opens in append mode, so a leftover compressed file must be removed
                // first; otherwise new data would be added to its end.
                DeleteFileIfExist(m_network.GetWorkingPath() + m_currentFile.GetCompressedFileName()); //파일의 생성(overwrite)과 타임스탬프 갱신은 atomic하게 일어나도록 보장
                m_state = DownloadMode.FILE_SIZE;
                m_network.PrintLog(string.Format("Name : {0}", name));
            }
        }

        private void ProcessFileSize(byte[] buffer)
        {
            // This also resets the received count, so the remaining size starts at the full size.
            m_currentFile.SetFileSize(NetworkUtil.ToInteger(buffer, 0));
            m_state = DownloadMode.FILE;

            m_network.PrintDevLog(string.Format("fileSize : {0}", m_currentFile.GetFileSize()));
        }

        private void ProcessFile(byte[] buffer, int receivedDataSize)
        {
            string path = m_network.GetWorkingPath() + m_currentFile.GetCompressedFileName();
            if (CreateDirectoriesFromFilePath(path) == false)
            {
                return;
            }

            // Each chunk opens, appends to and closes the compressed file, so no handle stays open
            // between Process calls.
            FileInfo info = new FileInfo(path);
            var stream = info.Open(FileMode.Append, FileAccess.Write); //NTFS file system에서 open과 write 사이에 flush됨을 보장

            stream.Write(buffer, 0, receivedDataSize);
            stream.Close();

            try
            {
                // Example: a 100000-byte file arrives as 32768, 32768, 32768 and 1696 bytes; the
                // fourth call completes it, decompresses it and moves to TIMESTAMP.
                if (m_currentFile.IsFinishedDownload(receivedDataSize))
                {
                    m_state = DownloadMode.TIMESTAMP;
                    m_currentFileCount++; //파일 다운로드 완료 시 카운트 증가
                }
            }
            catch (Exception e)
            {
                // A decompression failure is recorded, but the state stays FILE.
                m_network.AddException(ExceptionCode.FAIL_TO_DECOMPRESS_FILE, e.Message, ExceptionLevel.ERROR);
            }
            finally
            {
                int fileSize = m_currentFile.GetFileSize();
                // The file size minus the remaining size is the byte count received so far; a
                // negative result halts.
                if ((fileSize - m_currentFile.GetRemainFileSize()) < 0)
                {
                    string message = string.Format("error {0} : remained{1}, total{2}, current file num{3}", path, m_currentFile.GetRemainFileSize(), fileSize, m_currentFileCount);
                    m_network.AddException(ExceptionCode.INVALID_FILE_SIZE, message, ExceptionLevel.ERROR);
                    m_state = DownloadMode.HALT;
                }
                // After every chunk, even one that raised an error, this reports bytes received,
                // file size, finished files, total files and the file name.
                m_downloadPrgress?.Invoke(new ProgressInfo(fileSize - m_currentFile.GetRemainFileSize(), fileSize, m_currentFileCount, m_totalFileCount, m_currentFile.GetFileName()));
            }
        }

        private bool IsInsideWorkingPath(string path)
        {
            try
            {
                string workingPath = m_network.GetWorkingPath();
                // An empty working path falls back to the current directory. Both paths are made
                // absolute, and the trailing separator keeps a sibling such as "game2" from
                // matching a base of "game".
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(workingPath) ? "." : workingPath);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                // The comparison ignores case, and any exception from an invalid path counts as
                // outside.
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CreateDirectoriesFromFilePath(string path)
        {
            //디렉토리가 없는 경로에 파일을 생성하려는 경우 no such file or directory 에러가 발생한다. 따라서 상위 경로를 미리 생성해준다.
            try
            {
                // Only the platform's main separator is searched; if none is found, no directory
                // is created and the call succeeds.
                int pos = path.LastIndexOf(Path.DirectorySeparatorChar);
                if (pos >= 0)
                {
                    Directory.CreateDirectory(path.Substring(0, pos));
                }
            }
            //디렉토리를 생성할수 없는 경우(상위 디렉토리의 접근 권한이 없는 경우 or 경로 + 파일명이 MAX_PATH(= 260) 글자 이상인 경우)
            catch (Exception e)
            {
                // Unlike most failures in this class, this one ends the stream with CLOSE rather
                // than HALT.
                m_state = DownloadMode.CLOSE;
                m_network.AddException(ExceptionCode.FAIL_TO_CREATE_PATH, e.Message, ExceptionLevel.ERROR);
                return false;
            }
            return true;
        }

        private void ProcessTimestamp(byte[] buffer)
        {
            m_currentFile.SetTimestamp(NetworkUtil.ToInteger(buffer, 0));

            // m_currentFileCount rises only when a file completes, so the stream ends after the
            // last file's timestamp.
            if (m_currentFileCount == m_totalFileCount)
            {
                m_state = DownloadMode.CLOSE;
                m_network.PrintLog("[Download End]");
            }
            else
            {
                m_state = DownloadMode.COMPRESSION_METHOD;
                m_network.PrintDevLog(string.Format("next timestamp : {0}", m_currentFile.GetTimestamp()));
            }
        }

        public int CalculateLengthToLoad()
        {
            switch (m_state)
            {
                case DownloadMode.COUNT_OF_FILES:
                case DownloadMode.FILE_SIZE:
                case DownloadMode.TIMESTAMP:
                    return 4;

                case DownloadMode.COMPRESSION_METHOD:
                case DownloadMode.NAME_LENGTH:
                    return 1;

                case DownloadMode.NAME:
                    return m_currentFile.GetNameLength();

                case DownloadMode.FILE:
                    int fileSize = m_currentFile.GetRemainFileSize();
                    // Remaining bytes, capped at 32768; e.g. 1696 for the last chunk of a
                    // 100000-byte file.
                    return fileSize >= 32768 ? 32768 : fileSize;

                case DownloadMode.CLOSE:
                    return 0;

                // HALT and any other unlisted state land here; this records INVALID_DOWNLOAD_STATE
                // and requests nothing.
                default:
                    m_network.AddException(ExceptionCode.INVALID_DOWNLOAD_STATE, "value : " + m_state, ExceptionLevel.ERROR);
                    return 0;
            }
        }

        private void DeleteFileIfExist(string filePath)
        {
            try
            {
                // File.Delete does not throw for a missing file, so only real failures such as a
                // locked file reach the warning, and the download carries on either way.
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                m_network.AddException(ExceptionCode.FAIL_TO_DELETE_FILE, e.Message + " path : " + filePath + " name length :" + m_currentFile.GetNameLength(), ExceptionLevel.WARNING);
            }
        }
    }
}

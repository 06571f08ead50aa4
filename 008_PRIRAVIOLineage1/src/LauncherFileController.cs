/*
 * Caches the local timestamp files and server id that tell the server which data the client
 * already has. Load reads four bytes each from the main list file, restime.dat and serverid.dat in
 * the working folder. The main list is time.dat, or test_time.dat on a TEST server. Load marks the
 * cache stale when a value changed, and WriteFileList and WriteResList update a value and write it
 * back. FinishLoad clears the stale flag and starts a three-second timer; when the timer fires,
 * the flag is set again so the next NeedToLoad check asks for a reload.
 */
using System;
using System.IO;
using System.Timers;

namespace PRIRAVIO.Lineage1
{
    /// <summary>
    /// 앱 Loadnig(Update) 시 필요한 정보를 가진 파일들을 다루는 클래스
    /// </summary>
    public class LauncherFileController
    {
        private const string FILE_LIST_NAME = "time.dat";
        private const string FILE_LIST_NAME_TEST = "test_time.dat";
        private const string RES_LIST_NAME = "restime.dat";
        private const int TIMESTAMP_FILE_SIZE = 4; //timestamp byte[] of time.dat, server id byte[] of serverid.dat
        private NetworkModule m_network;
        private Timestamp m_fileList = new Timestamp(FILE_LIST_NAME);
        private Timestamp m_resList = new Timestamp(RES_LIST_NAME);
        /// <summary>
        /// Last server id read from serverid.dat or set through SetServerId.
        /// </summary>
        int m_serverId;

        public enum TimestampType { MAIN, RESOURCE }

        private class Timestamp
        {
            private string m_name;
            private int m_timestamp;

            public Timestamp(string fileName)
            {
                m_name = fileName;
                m_timestamp = 0;
            }

            public string GetName()
            {
                return m_name;
            }

            public int GetTimestamp()
            {
                return m_timestamp;
            }

            public void SetTimestamp(int timestamp)
            {
                m_timestamp = timestamp;
            }
        }

        public LauncherFileController(NetworkModule network)
        {
            m_network = network;
            // Replaces the field initializer so that a TEST server, as known at construction, uses
            // the test file name.
            m_fileList = new Timestamp(GetFileListName());
            m_cacheResetTimer.Elapsed += new ElapsedEventHandler(CacheReset);
        }

        private string GetFileListName()
        {
            if (m_network.GetServerType() == ServerType.TEST)
            {
                return FILE_LIST_NAME_TEST;
            }
            return FILE_LIST_NAME;
        }

        public bool Load()
        {
            try
            {
                // A missing file, a read error or a zero timestamp throws. Load then returns
                // false, and the values after the failing step keep their old contents.
                RefreshTimestamp(ref m_fileList, ReadTimestamp(GetFileListName()));
                RefreshTimestamp(ref m_resList, ReadTimestamp(RES_LIST_NAME));
                m_serverId = ReadServerId();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Swaps in the new object, together with its file name, only when the value differs; an
        /// unchanged value keeps the old object.
        /// </summary>
        private void RefreshTimestamp(ref Timestamp fileList, Timestamp newFileList)
        {
            if (fileList.GetTimestamp() != newFileList.GetTimestamp())
            {
                m_needToLoad = true;
                fileList = newFileList;
            }
        }

        /// <summary>
        /// Updates the value in place, and flags the cache only when the value really changes.
        /// </summary>
        private void RefreshTimestamp(ref Timestamp fileList, int newTimestamp)
        {
            if (fileList.GetTimestamp() != newTimestamp)
            {
                fileList.SetTimestamp(newTimestamp);
                m_needToLoad = true;
            }
        }

        private Timestamp ReadTimestamp(string fileName)
        {
            byte[] fileListBytes = ReadLocalFile(fileName, 0, TIMESTAMP_FILE_SIZE);
            Timestamp fileList = new Timestamp(fileName);
            // BitConverter uses host byte order, which matches how WriteTimestamp stores the
            // value.
            fileList.SetTimestamp(BitConverter.ToInt32(fileListBytes, 0));
            m_network.PrintLog(string.Format("{0} timestamp : {1}", m_network.GetWorkingPath() + fileName, fileList.GetTimestamp()));

            // Zero is rejected as invalid: it is recorded and then thrown, so Load fails.
            if (fileList.GetTimestamp() == 0)
            {
                m_network.AddException(ExceptionCode.FAIL_TO_WRITE_TIMESTAMP_FILE, "타임스탬프 값이 유효하지 않습니다.", ExceptionLevel.ERROR);
                throw new Exception();
            }
            return fileList;
        }

        public void WriteFileList(int timestamp)
        {
            // The in-memory value changes even if the file write below fails.
            RefreshTimestamp(ref m_fileList, timestamp);
            WriteTimestamp(m_fileList);
        }

        public void WriteResList(int timestamp)
        {
            RefreshTimestamp(ref m_resList, timestamp);
            WriteTimestamp(m_resList);
        }

        private void WriteTimestamp(Timestamp timestamp)
        {
            FileStream stream = null;
            try
            {
                FileInfo info = new FileInfo(m_network.GetWorkingPath() + timestamp.GetName());
                byte[] timeData = BitConverter.GetBytes(timestamp.GetTimestamp());
                // OpenWrite does not truncate, so only the first four bytes are replaced; a write
                // failure is recorded, not thrown.
                stream = info.OpenWrite();
                stream.Write(timeData, 0, TIMESTAMP_FILE_SIZE);
            }
            catch (Exception exception)
            {
                m_network.AddException(ExceptionCode.FAIL_TO_WRITE_TIMESTAMP_FILE, exception.Message, ExceptionLevel.ERROR);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        private int ReadServerId()
        {
            return BitConverter.ToInt32(ReadLocalFile("serverid.dat", 0, TIMESTAMP_FILE_SIZE), 0);
        }

        private byte[] ReadLocalFile(string fileName, int offset, int size)
        {
            byte[] buffer = new byte[size];

            FileStream stream = null;
            try
            {
                FileInfo info = new FileInfo(m_network.GetWorkingPath() + fileName);
                stream = info.OpenRead();
                // Read may return fewer bytes than asked for; for a short file, the rest of the
                // buffer stays zero.
                stream.Read(buffer, offset, size);
            }
            catch (Exception exception)
            {
                m_network.AddException(ExceptionCode.FAIL_TO_READ_LOCAL_FILE, exception.Message, ExceptionLevel.ERROR);
                // Records the error, then rethrows so callers such as Load can fail.
                throw exception;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return buffer;
        }

        public int GetTimestamp(TimestampType type)
        {
            switch (type)
            {
                case TimestampType.MAIN:
                    return m_fileList.GetTimestamp();
                case TimestampType.RESOURCE:
                    return m_resList.GetTimestamp();
                default:
                    return 0;
            }
        }

        public int GetServerId()
        {
            return m_serverId;
        }

        public void SetServerId(int id)
        {
            m_serverId = id;
        }

        /// <summary>
        /// Starts true, so the first check asks for a load.
        /// </summary>
        private bool m_needToLoad = true;
        public bool NeedToLoad()
        {
            return m_needToLoad;
        }

        public void FinishLoad()
        {
            m_cacheResetTimer.Start();
            m_needToLoad = false;
        }

        private const int CACHE_RESET_TIME = 3 * 1000; //ms
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, not on the thread that called FinishLoad.
        /// </summary>
        private Timer m_cacheResetTimer = new Timer(CACHE_RESET_TIME);
        /// <summary>
        /// Runs once per FinishLoad: it marks the cache stale and stops the timer until the next
        /// FinishLoad.
        /// </summary>
        private void CacheReset(object sender, ElapsedEventArgs e)
        {
            m_needToLoad = true;
            m_cacheResetTimer.Stop();
        }
    }
}

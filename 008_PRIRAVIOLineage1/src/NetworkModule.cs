/*
 * Drives the client's TCP exchange with the update server. SetServerType picks a primary host, a
 * fallback host and the port. Each public operation then opens a fresh socket, tries the primary
 * and then the fallback, exchanges data and closes the socket. Downloads send a 4-byte timestamp
 * and pass incoming bytes to a DownloadProcessor state machine until it reaches CLOSE or HALT or
 * the caller cancels; the outcome goes to the finish callback. Download, recovery and the count
 * queries share one socket field and serialize on lockObject, while StopDownload and IsEndDownload
 * only touch flags.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace PRIRAVIO.Lineage1
{
    /// <summary>
    /// File counts reported by the server before a download; all three stay 0 when the server
    /// cannot be reached.
    /// </summary>
    public class DownloadInfo
    {
        public int MainFileCount { get; set; }
        public int ResFileCount { get; set; } //not include packing file.
        public int PackFileCount { get; set; }

        public DownloadInfo() {}
    }

    public class NetworkModule
    {
        private const int DEFAULT_UPDATE_PORT = 2003;

        public const int SOCKET_ERROR = -1;
        /// <summary>
        /// Socket timeouts are in milliseconds, so a send or receive gives up after 3 seconds with
        /// a SocketException.
        /// </summary>
        private const int TIME_OUT_SECOND = 3000; //SOCKET_TIMEOUT

        /// <summary>
        /// States of the DownloadProcessor; ReadSocket keeps reading until the state is CLOSE or
        /// HALT, and Recieve accepts short reads only in FILE.
        /// </summary>
        public enum DownloadMode
        {
            COUNT_OF_FILES,
            COMPRESSION_METHOD,
            NAME_LENGTH,
            NAME,
            FILE_SIZE,
            FILE,
            TIMESTAMP,
            MISC_INFO_SIZE,
            MISC_INFO,
            CLOSE,
            HALT
        };

        /// <summary>
        /// Selects which timestamp ReceiveData sends at the start of a pass; RECOVERY sends 0.
        /// </summary>
        enum DownloadType
        {
            MAIN = 0,
            RESOURCE,
            RECOVERY
        }

        /// <summary>
        /// Request codes sent through DownloadInfoRequester; numbering starts at 1.
        /// </summary>
        public enum RequestType
        {
            MAIN_LIST_COUNT = 1,
            RES_LIST_COUNT,
            RECOVERY_LIST_COUNT,
            PACK_TARGET_FILE_LIST_COUNT,
            PACK_TARGET_RES_LIST_COUNT
        };

        /// <summary>
        /// Serializes download, recovery and the count queries so they never use m_sock at the same
        /// time.
        /// </summary>
        object lockObject = new object();

        private bool m_isDownloadDone;
        private bool m_isCanceled;

        private string m_updateHost1;
        private string m_updateHost2;
        private int m_updatePort;


        private LauncherFileController m_launcherFiles;

        private DownloadInfo m_fileCountInfo = new DownloadInfo();
        /// <summary>
        /// -1 until the server has answered a recovery count request; after that the answer is
        /// cached for the life of the object.
        /// </summary>
        private int m_recoveryCount = -1;

        private L1UpdateProvider m_updater;


        private L1UpdateProvider.FinishInfoCallback m_finishInfoCallback;

        private Socket m_sock;

        private DownloadProcessor m_downloadProcessor;
        private ReadSocketPolicy m_readPolicy;

        private const int INVALID_COUNT = -1;

        public NetworkModule(L1UpdateProvider updater)
        {
            m_updater = updater;

            m_launcherFiles = new LauncherFileController(this);

            m_downloadProcessor = new DownloadProcessor(this);
            m_readPolicy = new ReadSocketPolicy();

            // LIVE_KOREA has no case of its own in SetServerType, so it takes the default host
            // list.
            SetServerType(ServerType.LIVE_KOREA);
        }

        public int GetServerId()
        {
            return m_launcherFiles.GetServerId();
        }

        public void SetServerId(int id)
        {
            m_launcherFiles.SetServerId(id);
        }

        public int GetTimestamp(LauncherFileController.TimestampType type)
        {
            return m_launcherFiles.GetTimestamp(type);
        }

        public void SetDownloadProgress(L1UpdateProvider.StatusProgress progress)
        {
            m_downloadProcessor.SetDownloadProgress(progress);
        }

        public void SetFinishInfoCallback(L1UpdateProvider.FinishInfoCallback callback)
        {
            m_finishInfoCallback = callback;
        }

        public void SetUpdateHost(string hostName)
        {
            // An empty fallback makes SetIpAddress return null, so when the primary cannot be
            // resolved ConnectToUpdateD ends with an error instead of a real second attempt.
            SetUpdateHost(hostName, "");
        }

        private ServerType m_serverType;
        public void SetServerType(ServerType serverType)
        {
            string[] LouList = new string[]
            {
                "203.0.113.1",
                "203.0.113.2",
                "203.0.113.3",
                "203.0.113.4"
            };
            string[] TestServerList = new string[]
            {
                "203.0.113.5",
                "203.0.113.6"
            };

            string[] hostList = new string[]
            {
                "203.0.113.7",
                "203.0.113.8",
                "203.0.113.9",
                "203.0.113.10"
            };

            string remasterTestIPAddress_107 = "203.0.113.11";
            string remasterIPAddress_108 = "203.0.113.12";

            // The port is reset on every call so the KOREA_REMASTER_CLONE override does not
            // survive a switch to another server type.
            m_updatePort = DEFAULT_UPDATE_PORT;
            // The first argument of each SetUpdateHost is tried first and the second is the
            // fallback; an array argument has one entry picked at random on each call.
            switch(serverType)
            {
                case ServerType.LIVE_JAPAN:
                    SetUpdateHost("region-a-update.example", LouList);
                    break;
                case ServerType.LIVE_TAIWAN:
                    SetUpdateHost("region-b-update.example", "203.0.113.13");
                    break;
                case ServerType.TEST:
                    SetUpdateHost("test-patch.example", TestServerList);
                    break;
                case ServerType.CLONE:
                    SetUpdateHost("203.0.113.14", "203.0.113.14");
                    break;
                case ServerType.RC:
                    SetUpdateHost("203.0.113.15", "203.0.113.15");
                    break;
                case ServerType.RC_TEST:
                    SetUpdateHost("203.0.113.16", "203.0.113.16");
                    break;
                case ServerType.DEV_ALPHA:
                    SetUpdateHost("dev-host-01.example", "172.18.0.110");
                    break;
                case ServerType.DEV_BETA:
                    SetUpdateHost("dev-host-02.example", "172.18.1.32");
                    break;
                case ServerType.SANDBOX_BETA:
                    SetUpdateHost("172.19.66.70", "172.19.66.70");
                    break;
                case ServerType.DEV_REMASTER_ALPHA:
                    SetUpdateHost("dev-host-03.example", "172.18.161.146");
                    break;
                case ServerType.DEV_REMASTER_BETA:
                    SetUpdateHost("dev-host-04.example", "172.18.1.192");
                    break;
                case ServerType.RC_REMASTER_LIVE:
                    SetUpdateHost("rc-patch-a.example", "203.0.113.17");
                    break;
                case ServerType.RC_REMASTER_TEST:
                    SetUpdateHost("rc-patch-b.example", "203.0.113.18");
                    break;
                case ServerType.KOREA_REMASTER_TEST:
                    SetUpdateHost("patch-c.example", remasterTestIPAddress_107);
                    break;
                case ServerType.KOREA_REMASTER_LIVE:
                    SetUpdateHost("patch-d.example", remasterIPAddress_108);
                    break;
                case ServerType.KOREA_REMASTER_CLONE:
                    SetUpdateHost("203.0.113.14", "203.0.113.14");
                    m_updatePort = 2303;
                    break;
                default:
                    SetUpdateHost("patch-main.example", hostList);
                    break;
            }
            this.m_serverType = serverType;
        }

        public ServerType GetServerType()
        {
            return m_serverType;
        }

        private void SetUpdateHost(string dns, string host)
        {
            m_updateHost1 = dns;
            m_updateHost2 = host;
        }

        private void SetUpdateHost(string dns, string[] hosts)
        {
            Random random = new Random();

            // Random.Next is never negative, so the modulo gives an index in range; with four
            // hosts each one has a one-in-four chance. The array must not be empty.
            SetUpdateHost(dns, hosts[random.Next() % hosts.Length]);
        }

        public void DownloadFromUpdateD(bool forTesting = false)
        {
            lock (lockObject)
            {
                m_isDownloadDone = false;

                // If the local file lists cannot be loaded, the method ends without connecting and
                // without calling the finish callback.
                if (m_launcherFiles.Load() == false)
                {
                    m_isDownloadDone = true;
                    return;
                }

                m_isCanceled = false;
                // When neither host connects, the try block is skipped but SendResult below still
                // reports to the callback.
                if (ConnectToUpdateD())
                {
                    try
                    {
                        ReceiveData(DownloadType.MAIN);
                        if (forTesting == false)
                        {
                            // The MAIN timestamp is persisted before the RESOURCE pass starts, so
                            // a failure there keeps the finished MAIN progress; forTesting skips
                            // both writes.
                            m_launcherFiles.WriteFileList(m_downloadProcessor.GetCurrentTimestamp());
                        }
                        
                        ReceiveData(DownloadType.RESOURCE);
                        if (forTesting == false)
                        {
                            m_launcherFiles.WriteResList(m_downloadProcessor.GetCurrentTimestamp());
                        }

                    }
                    catch (Exception e)
                    {
                        PrintLog(e.Message);
                        // The exception leaves the method after the finally block, so SendResult
                        // is not called and the callback gets nothing, but m_isDownloadDone is
                        // still set for pollers.
                        throw e;
                    }
                    finally
                    {
                        DisconnectSocket();
                        m_isDownloadDone = true;
                    }
                }

                SendResult();

                m_isDownloadDone = true;
            }
        }

        public void RecoveryExecutableFiles()
        {
            lock (lockObject)
            {
                m_isDownloadDone = false;
                m_isCanceled = false;
                if (ConnectToUpdateD())
                {
                    try
                    {
                        // No list is written afterwards, unlike the MAIN and RESOURCE passes.
                        ReceiveData(DownloadType.RECOVERY);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        DisconnectSocket();
                        m_isDownloadDone = true;
                    }
                }

                SendResult();

                m_isDownloadDone = true;
            }
        }

        public bool IsEndDownload()
        {
            return m_isDownloadDone;
        }

        public void StopDownload()
        {
            // Not taken under lockObject, so it can be called while a download holds the lock;
            // ReadSocket sees the flag before its next receive, which may first wait up to the
            // 3-second timeout.
            m_isCanceled = true;
        }

        public void AddException(ExceptionCode code, string message, ExceptionLevel level = ExceptionLevel.ERROR)
        {
            m_updater.AddExceptionalStatus(level, code, message);
        }

        private bool ConnectToUpdateD()
        {
            try
            {
                // A new socket is created for each connection because a closed socket cannot be
                // reused.
                m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                m_sock.ReceiveTimeout = TIME_OUT_SECOND;
                m_sock.SendTimeout = TIME_OUT_SECOND;

                // ConnectTo returns a non-empty message only when the host resolves to no
                // endpoint. A refused or timed-out connection throws instead and lands in the
                // catch below, so the fallback is tried only in the first case.
                string ret = ConnectTo(m_updateHost1);
                if (ret != "")
                {
                    AddException(ExceptionCode.CONNECTION_FAILURE_NOT_FOUND_HOST, ret, ExceptionLevel.INFO);
                    ret = ConnectTo(m_updateHost2);
                    if (ret != "")
                    {
                        AddException(ExceptionCode.CONNECTION_FAILURE_NOT_FOUND_HOST, ret, ExceptionLevel.ERROR);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Covers socket creation failures, a malformed numeric address and connection
                // errors from either host.
                AddException(ExceptionCode.CONNECTION_FAILURE_UPDATED_IS_NOT_ABLABLE, e.Message, ExceptionLevel.ERROR);
                return false;
            }
            return true;
        }


        private string ConnectTo(string address)
        {
            try
            {
                IPEndPoint ipep = SetIpAddress(address);
                m_sock.Connect(ipep);
                PrintLog("connected : " + address + ", port : " + m_updatePort);
            }
            catch (System.ArgumentNullException e)
            {
                // Socket.Connect throws ArgumentNullException when SetIpAddress returned null,
                // which is how an empty or unresolvable host is reported.
                return e.Message;
            }
            catch (Exception e)
            {
                throw e;
            }
            return "";
        }

        private void DisconnectSocket()
        {
            m_sock?.Close();
        }

        private IPEndPoint SetIpAddress(string updateHost)
        {
            if (updateHost == null || updateHost == "")
            {
                return null;
            }

            // A leading digit is taken to mean a numeric address, optionally with ":port"; Parse
            // throws on a malformed one, and that error is passed up.
            if (updateHost[0] >= '0' && updateHost[0] <= '9')
            {
                IPEndPoint endPoint = IPEndPoint.Parse(updateHost);
                // IPEndPoint.Parse gives port 0 when no port is written, so an address without
                // ":port" connects on m_updatePort, while one ending in ":2500" keeps 2500.
                return new IPEndPoint(endPoint.Address, endPoint.Port == 0 ? m_updatePort : endPoint.Port);
            }

            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(updateHost);
                // Only IPv4 addresses are kept because the socket is created for
                // AddressFamily.InterNetwork; one of them is chosen at random.
                IPAddress[] addresses = Array.FindAll(hostEntry.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                int cnt = addresses.Length;
                if (cnt > 0)
                {
                    Random random = new Random();
                    return new IPEndPoint(addresses[random.Next() % cnt], m_updatePort);
                }
            }
            catch (Exception)
            {
                // A failed DNS lookup or a name with no IPv4 address yields null, which ConnectTo
                // reports as host not found.
                return null;
            }
            return null;
        }

        private void Initailize()
        {
            m_downloadProcessor.Initialize();
        }

        private bool ReceiveData(DownloadType downloadType)
        {
            // Resets the processor so that state left from the previous pass does not end the new
            // read loop at once.
            Initailize();

            int tmp;
            switch(downloadType)
            {
                case DownloadType.MAIN:
                    tmp = GetTimestamp(LauncherFileController.TimestampType.MAIN);
                    // The processor keeps this value; DownloadFromUpdateD reads it back through
                    // GetCurrentTimestamp when it writes the list.
                    m_downloadProcessor.SetCurrentTimestamp(tmp);

                    // The server gets big-endian order: a timestamp of 1 goes out as bytes 00 00
                    // 00 01 on a little-endian host.
                    tmp = IPAddress.HostToNetworkOrder(tmp);
                    break;
                case DownloadType.RESOURCE:
                    tmp = GetTimestamp(LauncherFileController.TimestampType.RESOURCE);
                    m_downloadProcessor.SetCurrentTimestamp(tmp);
                    
                    tmp = IPAddress.HostToNetworkOrder(tmp);
                    break;
                case DownloadType.RECOVERY:
                    tmp = 0;
                    break;
                default:
                    return false;
            }

            // Converting back gives the host-order value for the log; 0 for RECOVERY stays 0.
            PrintLog(string.Format("download {0} : {1}", downloadType, IPAddress.NetworkToHostOrder(tmp)));
            if (Send(BitConverter.GetBytes(tmp), 4))
            {
                ReadSocket(downloadType); // 파일 리시브 대기
                return true;
            }

            return false;
        }

        public bool Send(byte[] item, int length)
        {
            // Sends in slices of at most 2048 bytes, so 5000 bytes go out as 2048, 2048 and 904.
            for (int offset = 0; offset < length; offset += 2048)
            {
                try
                {
                    if (m_sock.Send(item, offset, Math.Min(2048, length - offset), SocketFlags.None) == 0)
                    {
                        // A zero-byte send is treated as a lost connection without raising an
                        // exception.
                        return false;
                    }
                }
                catch (Exception e)
                {
                    AddException(ExceptionCode.DISCONNECTION_FROM_UPDATED, e.Message, ExceptionLevel.ERROR);
                    throw e;
                }
            }
            return true;
        }

        public int Recieve(ref byte[] buffer, int length)
        {
            if (buffer == null)
            {
                // A null buffer is allocated with exactly length bytes; ReadSocket always passes
                // null, so each read gets a new array.
                buffer = new byte[length];
            }

            int recieveDataLength = 0;
            try
            {
                recieveDataLength = m_sock.Receive(buffer, length, SocketFlags.None);

                if (recieveDataLength == 0)
                {
                    // Zero means the server closed its side; ReadSocket hands this to
                    // ReadSocketPolicy instead of treating it as an error.
                    return recieveDataLength;
                }

                //if state is not a DownloadMode.FILE then we should print log
                if ((recieveDataLength != length) && (m_downloadProcessor.GetState() != DownloadMode.FILE))
                {
                    // Outside FILE, each read must return exactly the requested size, so a partial
                    // read ends the download. This exception is also caught by the general handler
                    // below, which records a second entry before rethrowing.
                    Exception exception = new Exception("Update server is crowded. Please try again in a few minutes.");
                    AddException(ExceptionCode.MISMATCH_PROTOCOL, exception.Message, ExceptionLevel.WARNING);
                    throw exception;
                }
            }
            catch (SocketException e)
            {
                AddException(ExceptionCode.DISCONNECTION_FROM_UPDATED, e.ErrorCode.ToString() + " : " + e.Message, ExceptionLevel.WARNING);
                throw e;
            }
            catch (Exception e)
            {
                AddException(ExceptionCode.DISCONNECTION_FROM_UPDATED, e.Message, ExceptionLevel.WARNING);
                throw e;
            }

            return recieveDataLength;
        }

        private void ReadSocket(DownloadType type)
        {
            while (m_downloadProcessor.GetState() != DownloadMode.CLOSE &&
                  m_downloadProcessor.GetState() != DownloadMode.HALT &&
                  m_isCanceled == false)
            {
                // The processor's current state decides how many bytes to request next.
                int length = m_downloadProcessor.CalculateLengthToLoad();
                byte[] buffer = null;

                int recieveLength = Recieve(ref buffer, length);
                if (recieveLength == SOCKET_ERROR)
                {
                    break;
                }

                if (recieveLength == 0)
                {
                    // An empty read counts as a failure, and IsWaiting decides from the current
                    // state whether another read is still allowed.
                    m_readPolicy.Fail();
                    if (m_readPolicy.IsWaiting(m_downloadProcessor.GetState()) == false)
                    {
                        break;
                    }
                }
                else
                {
                    // Only the first recieveLength bytes are valid; in FILE state this can be
                    // fewer than requested.
                    m_downloadProcessor.Process(buffer, recieveLength);
                }
            }
        }

        private void SendResult()
        {
            // Cancellation takes precedence even if the processor has also reached HALT.
            if (m_isCanceled)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.CANCELED));
                return;
            }

            if (m_downloadProcessor.GetState() == DownloadMode.HALT)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.HALT));
            } 
            else 
            {
                // Any state other than HALT is reported as DONE.
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.DONE));
            }
        }
        /// <summary>
        /// Lets other parts report an aborted run through the same callback, as HALT.
        /// </summary>
        public void SendException()
        {
            m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.HALT));
        }


        public DownloadInfo GetFileCount()
        {
            lock (lockObject)
            {
                // Counts are fetched from the server only when the launcher files need loading and
                // load successfully; otherwise the object from the last fetch is returned, which
                // starts as all zeros.
                if(m_launcherFiles.NeedToLoad())
                {
                    if(m_launcherFiles.Load())
                    {
                        m_fileCountInfo = GetFileCountFromUpdated();
                        m_launcherFiles.FinishLoad();
                    }
                }
               
            }

            return m_fileCountInfo;
        }

        private DownloadInfo GetFileCountFromUpdated()
        {
            DownloadInfo result = new DownloadInfo();
            if (ConnectToUpdateD())
            {
                try
                {
                    DownloadInfoRequester updateCountInfo = new DownloadInfoRequester(this);
                    updateCountInfo.SendDownloadInfo();

                    result.MainFileCount = updateCountInfo.ReceiveFileCountResponse();
                    result.ResFileCount = updateCountInfo.ReceiveFileCountResponse();

                    // The names only set how many reads happen: five pack responses after main and
                    // resource, seven reads in total.
                    string[] PackingTypeList = { "data", "tile", "image", "ui", "sprite" };
                    foreach (string type in PackingTypeList)
                    {
                        result.PackFileCount += updateCountInfo.ReceiveFileCountResponse();
                    }
                }
                catch (Exception e)
                {
                    // Partial counts are kept: if the third pack read fails, the result holds
                    // main, resource and the sum of the first two pack counts.
                    m_updater.AddExceptionalStatus(ExceptionLevel.INFO, ExceptionCode.DISCONNECTION_FROM_UPDATED, e.Message);
                }
                finally
                {
                    DisconnectSocket();
                    PrintLog(string.Format("Download File Count : {0}, Packing File Count : {1}",
                        result.MainFileCount + result.ResFileCount,
                        result.PackFileCount));
                }
            }
            return result;
        }

        public int GetRecoveryFileCount()
        {
            lock (lockObject)
            {
                // The count stays -1 after a failed connection or read, so the next call asks
                // again, and the caller gets -1 in that case.
                if (m_recoveryCount == -1)
                {
                    if (ConnectToUpdateD())
                    {
                        try
                        {
                            DownloadInfoRequester recoveryCountInfo = new DownloadInfoRequester(this);
                            recoveryCountInfo.SendRequest(RequestType.RECOVERY_LIST_COUNT);
                            m_recoveryCount = recoveryCountInfo.ReceiveFileCountResponse();
                        }
                        catch (Exception e)
                        {
                            m_updater.AddExceptionalStatus(ExceptionLevel.INFO, ExceptionCode.DISCONNECTION_FROM_UPDATED, e.Message);
                        }
                        finally
                        {
                            DisconnectSocket();
                        }
                    }
                }
            }

            return m_recoveryCount;
        }

        public void PrintLog(string text)
        {
            m_updater.PrintLog(text);
        }

        public void PrintDevLog(string text)
        {
            if(m_updater.IsDevServer() == true)
                PrintLog(text);
        }

        public string GetWorkingPath()
        {
            return m_updater.GetWorkingPath();
        }
    }
}

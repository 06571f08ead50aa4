/*
 * Fetches a game's launcher, display, company, update, executable, version, language and
 * level-update settings from an update server over one TCP socket and writes them into the
 * GameInfo object given to Initialize. GetGameAsync queues nine typed requests under one Guid in
 * the shared Requests list and polls until each is marked Completed, while ProcessRequestService,
 * started by Connect, works through that list one request at a time. Each request goes through a
 * Get method that frames it with Serialize; SocketSendReceive then sends it, reads the whole reply
 * and passes it through Deserialize and Process. Process copies reply fields into the GameInfo and
 * hands XML-bearing fields to SetGameInfoByParsingResult. Requests, _FailedRequests and
 * _ServiceRunning are guarded by locking Requests, and Initialize has to run first, since Connect
 * reads the address it sets and Process writes into the GameInfo it stores.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AldeNo;
using GameUpdateService.ProtoBuf;
using GameUpdateService.Models;
using GameUpdateService.Agents;
using WelvelioLauncherToUpdateServer;
using UpdateServerToWelvelioLauncher;


namespace GameUpdateService
{
    /// <summary>
    /// Each instance keeps one socket, one GameInfo that replies are written into and one request
    /// queue; calling Initialize again replaces the GameInfo, so replies processed afterwards land
    /// in the new object.
    /// </summary>
    public class US4Updater
    {
        #region Properties

        /// <summary>
        /// Bandwidth caps filled from the attributes of a max_bandwidth element when
        /// SetGameInfoByParsingResult meets one; they stay 0 until then, and a non-numeric
        /// attribute makes Convert.ToInt32 throw, which fails the reply being processed.
        /// </summary>
        public int MaxWebDownloadBandwidth { get; set; }
        public int MaxP2pDownloadBandwidth { get; set; }
        public int MaxP2pUploadBandwidth { get; set; }

        #endregion
        #region Field

        /// <summary>
        /// Language codes that the default branch of SetGameInfoByParsingResult compares element
        /// names against, ignoring case; both outcomes of that comparison store the same
        /// name-and-text pair, so the list does not change what gets stored.
        /// </summary>
        private readonly List<String> _GameInfoElementNameLanguages = new List<string>()
        {
            "ko",
            "en",
            "en-US",
            "de",
            "fr",
            "it",
            "pl",
            "es",
            "tr",
            "ja",
            "zh-TW",
            "zh-CN"
        };

        /// <summary>
        /// TCP port used by Connect for the address the name lookup returns; an already open socket
        /// keeps the port it was made with, so a change only matters for the next Connect.
        /// </summary>
        public int Port { get; set; } = 27500;
        /// <summary>
        /// Queue of pending and finished requests shared by GetGameAsync, which adds and removes
        /// them, and ProcessRequestService, which works through them; every read or write of this
        /// list, of _FailedRequests and of _ServiceRunning happens inside lock (Requests).
        /// </summary>
        private readonly List<US4Request> Requests = new List<US4Request>();
        /// <summary>
        /// Guids of request batches in which at least one request returned false; GetGameAsync
        /// consumes the entry when its batch ends, turning it into a SocketException, and drops it
        /// on cancellation.
        /// </summary>
        private readonly HashSet<Guid> _FailedRequests = new HashSet<Guid>();
        /// <summary>
        /// True while the ProcessRequestService loop is alive, so a later Connect that calls it
        /// again returns at once instead of starting a second consumer on the same socket.
        /// </summary>
        private bool _ServiceRunning;

        #endregion

        #region Field

        /// <summary>
        /// GameInfo supplied to Initialize; Process and SetGameInfoByParsingResult write reply
        /// fields into this object, and GetGameAsync returns this same reference.
        /// </summary>
        private Fenberia.Data.GameInfo _CurrentGameInfo;
        private List<DeleteInfo> _DeleteInfoList;
        /// <summary>
        /// Company id taken from Initialize; while parsing, company, apigate_server and game server
        /// info entries whose id differs from it are skipped.
        /// </summary>
        private int _GameCompanyId;
        private const string GameInfoRootNameGameLanguagePak = "game_language_pak";
        private const string GameInfoRootNameGameLevelUpdate = "game_level_update";

        private const string GameInfoRootNameGamePostPage = "postpage";

        private string _GameId;

        private PacketPack _Pack;
        private RegionInfo _RegionInfo;

        /// <summary>
        /// The single connection every request and reply goes over; the service loop sends one
        /// request and waits for its reply before the next, so replies pair with requests by order.
        /// </summary>
        private Socket _Socket;

        /// <summary>
        /// Host name or IP text that Connect hands to Dns.GetHostAddresses; set by Initialize.
        /// </summary>
        private string _UpdaterServerAddress;

        #endregion

        #region XML 파싱용 상수 모음

        private const string GameInfoRootNameDelete = "delete";
        private const string GameInfoRootNameCheckBeforeRun = "check_before_run";
        private const string GameInfoRootNameMaxBandwidth = "max_bandwidth";
        private const string GameInfoRootNameRegion = "game_region_argument";
        private const string GameInfoRootNameConvertInfo = "convert_info";
        private const string GameInfoRootNameGatheringPcinfo = "gathering_pcinfo";
        private const string GameInfoRootNameNoDiffNoCompress = "no_diff_no_compress";
        private const string GameInfoRootNameCligateServer = "cligate_server";
        private const string GameInfoRootNameApigateServer = "apigate_server";
        private const string GameInfoRootNameGameServer = "game_server";
        private const string GameInfoRootNameGameServerEx = "game_server_ex";
        private const string GameInfoRootNameBadge = "badge_control";
        private const string GameInfoRootNameTestControl = "test_control";
        private const string GameInfoRootNameSteamInfo = "steam_info";
        private const string GameInfoRootNameServiceEnable = "service_enable";
        private const string GameInfoRootNameWebUpdate = "web_updating";
        private const string GameInfoRootNameLauncherService = "launcher_service";
        private const string GameInfoRootNameInstallerArgs = "installer_args";
        private const string GameInfoRootNameHotfix = "hotfix";
        private const string GameInfoRootName64BitExecution = "game_64bit_execution";

        private const string GameInfoElementNameCompany = "company";
        private const string GameInfoElementNameId = "id";
        private const string GameInfoElementNameIp = "ip";

        private const string GameInfoElementNamePort = "port";
        private const string GameInfoElementNameProgramid = "programid";
        private const string GameInfoElementNameAppid = "appid";
        private const string GameInfoElementNameInfo = "info";
        private const string GameInfoElementNameLanguageArgument = "game_language_argument";

        private const string GameInfoElementNameFile = "file";
        private const string GameInfoElementNameFolder = "folder";
        private const string GameInfoElementNameUrl = "url";
        private const string GameInfoElementNameRegion = "region";
        private const string GameInfoElementNameMailTemplate = "mail_template";
        private const string GameInfoElementNameNoRoleUrl = "no_role_url";

        private const string GameInfoElementNameUse = "use";
        private const string GameInfoElementValueOn = "on";
        private const string GameInfoElementNameGameId = "game_id";
        private const string GameInfoElementNameRedirect = "redirect";
        private const string GameInfoElementNameWebDownload = "web_download";
        private const string GameInfoElementNameP2pUpload = "p2p_upload";
        private const string GameInfoElementNameP2pdownload = "p2p_download";
        private const string GameInfoElementNameGame64BitExcution = "game_64bit_execution";
        private const string GameInfoElementNamePath = "path";
        private const string GameInfoElementNameType = "type";
        private const string GameInfoElementNameState = "state";
        private const string GameInfoElementNameBadge = "badge";
        private const string GameInfoElementNameExternal = "external";
        private const string GameInfoElementNameVersion = "version";
        private const string GameInfoElementNameGv = "gv";
        private const string GameInfoElementNameCompanyId = "companyid";
        private const string GameInfoElementNameInfoName = "name";
        private const string GameInfoElementNameUseOnly = "use_only";
        private const string GameInfoElementNameFormat = "format";
        private const string GameInfoElementNameValue = "value";
        private const string GameInfoElementNameTotal = "total";

        #endregion

        /// <summary>
        /// Has to run before GetGameAsync: it sets the GameInfo that replies fill, a fresh delete
        /// list and region info, and the address Connect resolves. A null or empty server falls
        /// back to game.UpdateServerAddress, so Initialize(game) and Initialize(game, "") both use
        /// the game's own address. An open socket is left as it is, so a new address only takes
        /// effect after Release and a new Connect.
        /// </summary>
        public void Initialize(Fenberia.Data.GameInfo game, string server = null)
        {
            _CurrentGameInfo = null;
            _CurrentGameInfo = game;
            _DeleteInfoList = new List<DeleteInfo>();
            _RegionInfo = new RegionInfo();

            if (string.IsNullOrEmpty(server))
            {
                _UpdaterServerAddress = game.UpdateServerAddress;
            }
            else
            {
                _UpdaterServerAddress = server;
            }

            // The company filter in SetGameInfoByParsingResult compares against this copy and only
            // writes CompanyId back when an entry's id equals it.
            _GameCompanyId = game.CompanyId;
        }


        #region Connect

        /// <summary>
        /// Resolves the address, opens a TCP socket with a 2000 ms connect wait and, on success,
        /// starts the request loop. Returns false when the lookup yields no address or on any
        /// SocketException, including the one raised for a timeout; other exception types leave the
        /// method. ProcessRequestService is async void, so it runs on this thread until its first
        /// await: when the loop is not already running, requests already queued are sent before
        /// Connect returns.
        /// </summary>
        protected bool Connect()
        {
            try
            {
                Logger.Instance.Debug(string.Format("up4svr connect addr: {0}", _UpdaterServerAddress));
                // Only the first resolved address is tried; a host that cannot be resolved makes
                // Dns throw a SocketException, which the catch below turns into false.
                var ip = Dns.GetHostAddresses(_UpdaterServerAddress).FirstOrDefault();
                if (ip == null) return false;
                // Establish the remote end-point for the socket

                var remoteC = new IPEndPoint(ip, Port);
                Logger.Instance.Debug(string.Format("up4svr connect ip: {0}", ip.ToString()));

                // Create a TCP/IP socket.
                _Socket = new Socket(ip.AddressFamily,
                    SocketType.Stream, ProtocolType.Tcp);

                
                // BeginConnect with a bounded wait on its handle lets the attempt give up after
                // 2000 ms instead of blocking until the system gives up.
                var result = _Socket.BeginConnect(remoteC, null, null);

                var success = result.AsyncWaitHandle.WaitOne(2000, false);

                if (success)
                {
                    // EndConnect can still throw if the attempt finished with an error, and that
                    // also ends in the catch and a false result.
                    _Socket.EndConnect(result);
                    _Socket.SendTimeout = 5000;
                    ProcessRequestService();
                }
                else
                {
                    // A wait that ran out is raised as a SocketException so the catch below closes
                    // the half-made socket and reports false like any other socket failure.
                    throw new SocketException(10060);
                }
                return true;
            }
            catch (SocketException ex)
            {
                Logger.Instance.Error(ex);

                // After a timeout the socket exists but is not connected; closing and clearing it
                // makes the next SocketSendReceive or GetGameAsync attempt a fresh Connect.
                if (_Socket != null)
                {
                    _Socket.Close();
                    _Socket = null;
                }

                return false;
            }
        }

        #endregion Connect

        #region Get

        /// <summary>
        ///     스킨이름, 전체다운로드 url, 게시물 페이지url, 전체 다운로드 파일사이즈, 전체 다운로드 버전, 전체 다운로드 타입 정보를 요청하기 위한 메소드입니다.
        /// </summary>
        /// <param name="gameId">게임 ID</param>
        /// <returns>송수신 실패시 false</returns>
        protected bool GetServiceInfoDisplayRequest(string gameId)
        {
            // Like each Get method here, builds one protobuf request, frames it with Serialize and
            // runs it through SocketSendReceive, so a true result means the reply has already been
            // applied to _CurrentGameInfo.
            ServiceInfoDisplayRequest request = new ServiceInfoDisplayRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.ServiceInfoDisplayRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        // 버전 정보를 요청하기 위한 메소드 입니다.
        protected bool GetVersionInfoRequest(string gameId)
        {
            // Sends the same release-version request as GetVersionInfoReleaseRequest; its reply is
            // handled by the VersionInfoReleaseAcknowledgement case of Process.
            VersionInfoReleaseRequest request = new VersionInfoReleaseRequest() { GameId = gameId };
            
            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.VersionInfoReleaseRequest,
                request);
            byte[] buffer = Serialize(_Pack);
            
            return SocketSendReceive(buffer);
        }
        /// <summary>
        /// The launcher reply fills the game name, executable name and arguments, the second update
        /// server address and the auto-update, auto-run, auto-install, auto-exit and hide flags.
        /// </summary>
        private bool GetGameInfoLauncherRequest(string gameId)
        {
            //서버에서 필요한 gameid를 받아와서 송신.
            GameInfoLaunchRequest request = new GameInfoLaunchRequest() { GameId = gameId };
            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoLauncherRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
       // 버전 정보를 요청하기 위한 메소드 입니다.
        private bool GetVersionInfoForwardRequest(string gameId)
        {
            // The forward reply goes into _CurrentGameInfo.VersionInfoForward, not into the
            // top-level version fields.
            VersionInfoForwardRequest request = new VersionInfoForwardRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.VersionInfoForwardRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        private bool GetGameInfoUpdateRequest(string gameId)
        {
            // The reply to this request supplies the repository and tracker addresses.
            GameInfoUpdateRequest request = new GameInfoUpdateRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoUpdateRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        private bool GetGameInfoLevelUpdateRequest(string gameId)
        {
            // The reply carries XML, which Process passes to SetGameInfoByParsingResult under
            // GameLevelUpdate.
            GameInfoLevelUpdateRequest request = new GameInfoLevelUpdateRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoLevelUpdateRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        private bool GetGameInfoLanguageRequest(string gameId)
        {
            // The reply carries two XML strings that Process stores raw and also parses under
            // GameLanguage and GameLanguagePak.
            GameInfoLanguageRequest request = new GameInfoLanguageRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoLanguageRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        private bool GetGameInfoExeEnableRequest(string gameId)
        {
            // The reply to this request sets only ExeEnableFlag.
            GameInfoExeEnableRequest request = new GameInfoExeEnableRequest() { GameId = gameId };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoExeEnableRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        private bool GetCompanyInfoResuest(string gameId)
        {
            // gameId is not placed into this request, which is built with no fields set; the reply
            // fills LicenseVersion and CompanyName.
            CompanyInfoRequest request = new CompanyInfoRequest();

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.CompanyInfoRequest,
                request);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        
        #endregion
        #region Serialize
        /// <summary>
        /// Frames a request as a 4-byte header followed by a protobuf body: bytes 0–1 hold the
        /// whole frame length and bytes 2–3 the command, both written by BitConverter in the
        /// machine's byte order. Returns null for a command without a case; SocketSendReceive then
        /// fails on the null buffer inside its try and returns false.
        /// </summary>
        private byte[] Serialize(PacketPack pack)
        {
            byte[] packetBuffer = null;

            using (var ms = new MemoryStream())
            {
                // The body is written first, after the space kept for the header, because the
                // length is only known once the body is written.
                ms.Position = 4;
                Logger.Instance.Debug("command : " + pack.Command);
                // The cast of pack.Data must match the command, so PacketPack.Factory has to
                // receive the request type belonging to that command code; a mismatch throws
                // InvalidCastException.
                switch ((WelvelioLuacherToUpdateServerCommands)pack.Command)
                {
                    case WelvelioLuacherToUpdateServerCommands.CompanyInfoRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (CompanyInfoRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.GameInfoExeEnableRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (GameInfoExeEnableRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.GameInfoLanguageRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (GameInfoLanguageRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.GameInfoLauncherRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (GameInfoLaunchRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.GameInfoLevelUpdateRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (GameInfoLevelUpdateRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.GameInfoUpdateRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (GameInfoUpdateRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.ServiceInfoDisplayRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (ServiceInfoDisplayRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.ServiceInfoGameListRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (ServiceInfoGameListRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.VersionInfoForwardRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (VersionInfoForwardRequest)pack.Data);
                        break;

                    case WelvelioLuacherToUpdateServerCommands.VersionInfoReleaseRequest:
                        global::ProtoBuf.Serializer.Serialize(ms, (VersionInfoReleaseRequest)pack.Data);
                        break;

                    default:
                        Logger.Instance.Debug("UCPacketAssemble : Request packet command was not founds");
                        return null;
                }

                // Worked example: a 20-byte body leaves Position at 24, so pos is 24 and length
                // 20, and the header then starts with 24. Both values are cast to ushort, so the
                // whole frame must stay below 65536 bytes to keep its true length.
                var pos = (ushort)ms.Position;
                var length = (ushort)(ms.Position - 4);
                ms.Position = 0;
                // Rewinding and writing two 2-byte values overwrites only the reserved header;
                // ToArray still returns the whole frame because moving Position back does not
                // shrink a MemoryStream.
                var sLength = BitConverter.GetBytes(pos);
                ms.Write(sLength, 0, sLength.Length);

                sLength = BitConverter.GetBytes(pack.Command);

                ms.Write(sLength, 0, sLength.Length);
                Logger.Instance.Debug("data length : " + length);
                packetBuffer = ms.ToArray();
            }

            return packetBuffer;
        }
        #endregion
        #region Deserialize
        /// <summary>
        /// Parses a reply laid out as bytes 0–1 total length, 2–3 command, 4–7 result code, then
        /// the protobuf body up to length. Returns null when fewer than 8 bytes arrived, when
        /// length exceeds the buffer, when the result code is not zero or when the command has no
        /// case; Process ignores a null, so SocketSendReceive still returns true for such replies.
        /// </summary>
        private PacketPack Deserialize(byte[] buffer, int length)
        {
            if (buffer == null || length < 8 || length > buffer.Length)
            {
                Logger.Instance.Debug("Ack Packet length is invalid. : " + length);
                return null;
            }

            var command = (ushort)BitConverter.ToInt16(buffer, 2);
            var resultCode = (ushort)BitConverter.ToInt32(buffer, 4);

            if (resultCode != 0)
                return null;

            PacketPack pack;
            using (var ms = new MemoryStream())
            { 
                // Only the bytes between the 8-byte header and length are copied, so the unused
                // tail of the receive buffer is never parsed; for example length 30 copies 22 body
                // bytes starting at offset 8.
                ms.Write(buffer, 8, length - 8);
                ms.Position = 0;
                pack = new PacketPack() { Command = command };
                // Each reply command maps to one protobuf type; a case added here also needs a
                // matching case in Process to change anything.
                switch ((UpdateServertoWelvelioLuacherCommands)command)
                {
                    case UpdateServertoWelvelioLuacherCommands.CompanyInfoAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<CompanyInfoAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.GameInfoExeEnableAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<GameInfoExeEnableAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.GameInfoLanguageAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<GameInfoLanguageAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.GameInfoLauncherAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<GameInfoLaunchAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.GameInfoLevelUpdateAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<GameInfoLevelUpdateAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.GameInfoUpdateAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<GameInfoUpdateAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.ServiceInfoDisplayAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<ServiceInfoDisplayAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.ServiceInfoGameListAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<ServiceInfoGameListAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.VersionInfoForwardAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<VersionInfoForwardAcknowledgement>(ms);
                        break;

                    case UpdateServertoWelvelioLuacherCommands.VersionInfoReleaseAcknowledgement:
                        pack.Data = global::ProtoBuf.Serializer.Deserialize<VersionInfoReleaseAcknowledgement>(ms);
                        break;

                    default:
                        Logger.Instance.Debug("Ack Packet command was not founds. : " + command);
                        return null;
                }
            }

            return pack;
        }
        #endregion

        #region Process
        /// <summary>
        /// Copies the fields of one decoded reply into _CurrentGameInfo, choosing the target fields
        /// by reply command. Fields that carry XML go on to SetGameInfoByParsingResult. An
        /// exception from the casts, conversions or parsing makes SocketSendReceive return false,
        /// which the service loop records as a failure of the request.
        /// </summary>
        private void Process(PacketPack pack)
        {
            if (pack == null) return;
            switch ((UpdateServertoWelvelioLuacherCommands)pack.Command)
            {
                case UpdateServertoWelvelioLuacherCommands.VersionInfoReleaseAcknowledgement:

                    VersionInfoReleaseAcknowledgement acknowledgement =
                        (VersionInfoReleaseAcknowledgement)pack.Data;
                    _CurrentGameInfo.GlobalVersion = Convert.ToInt32(
                        acknowledgement.GlobalVersion);
                    _CurrentGameInfo.DownloadIndex = Convert.ToInt32(
                        acknowledgement.DownloadFileIndex);
                    _CurrentGameInfo.P2PEnableFlag = Convert.ToInt32(
                        acknowledgement.P2PEnableFlag);
                    _CurrentGameInfo.P2PPeerCount = Convert.ToInt32(
                        acknowledgement.P2PPeerCount);
                    _CurrentGameInfo.MultiVersionUpdateMode = Convert.ToInt32(
                        acknowledgement.MultiVersionUpdateMode);
                    _CurrentGameInfo.FileInfoHashValue = (
                        acknowledgement.FileInfoHashValue);
                    _CurrentGameInfo.DirectUpdateThreshold = Convert.ToInt32(
                        acknowledgement.DirectUpdateThreshold);
                    _CurrentGameInfo.SequentialUpdateThreshold = Convert.ToInt32(
                        acknowledgement.SequentialUpdateThreshold);
                    _CurrentGameInfo.TotalDownloadFileCount = Convert.ToInt32(
                        acknowledgement.TotalDownloadFileCount);
                    AldeNo.Logger.Instance.Debug("VersionInfoReleaseAcknowledgement");
                    break;

                case UpdateServertoWelvelioLuacherCommands.VersionInfoForwardAcknowledgement:

                    VersionInfoForwardAcknowledgement fAcknowledgement =
                        (VersionInfoForwardAcknowledgement)pack.Data;
                    // The nested VersionInfoForward object has to exist on the GameInfo already,
                    // or the first assignment throws and the reply counts as failed.
                    _CurrentGameInfo.VersionInfoForward.ForwardDirectUpdateThreshold = fAcknowledgement.ForwardDirectUpdateThreshold;
                    _CurrentGameInfo.VersionInfoForward.ForwardFileInfoHashValue = fAcknowledgement.ForwardFileInfoHashValue;
                    _CurrentGameInfo.VersionInfoForward.ForwardMultiVersionUpdateMode = fAcknowledgement.ForwardMultiVersionUpdateMode;
                    _CurrentGameInfo.VersionInfoForward.ForwardSequentialUpdateThreshold = fAcknowledgement.ForwardSequentialUpdateThreshold;
                    _CurrentGameInfo.VersionInfoForward.ForwardVersion = fAcknowledgement.ForwardVersion;
                    _CurrentGameInfo.VersionInfoForward.GameId = fAcknowledgement.GameId;
                    _CurrentGameInfo.VersionInfoForward.P2PEnableFlag = fAcknowledgement.P2PEnableFlag;
                    _CurrentGameInfo.VersionInfoForward.P2PPeerCount = fAcknowledgement.P2PPeerCount;
                    AldeNo.Logger.Instance.Debug("VersionInfoForwardAcknowledgement");
                    break;

                case UpdateServertoWelvelioLuacherCommands.GameInfoLauncherAcknowledgement:
                   
                    GameInfoLaunchAcknowledgement gameInfoAcknowledgement =
                        (GameInfoLaunchAcknowledgement)pack.Data;

                    _CurrentGameInfo.GameName = gameInfoAcknowledgement.GameName;
                    _CurrentGameInfo.ExeFileName = gameInfoAcknowledgement.ExeFileName;
                    _CurrentGameInfo.ExeArgument = gameInfoAcknowledgement.ExeArgument;
                    _CurrentGameInfo.UpdateServerAddress2 = gameInfoAcknowledgement.UpdateServerAddress2;
                    _CurrentGameInfo.AutoUpdateFlag = Convert.ToInt32(gameInfoAcknowledgement.AutoUpdateFlag);
                    _CurrentGameInfo.AutoExeFlag = Convert.ToInt32(gameInfoAcknowledgement.AutoExeFlag);
                    _CurrentGameInfo.AutoSeparateUpdateFlag = Convert.ToInt32(gameInfoAcknowledgement.AutoSeparateUpdateFlag);
                    _CurrentGameInfo.AutoInstallFlag = Convert.ToInt32(gameInfoAcknowledgement.AutoInstallFlag);
                    _CurrentGameInfo.UpdateMethodCode = Convert.ToInt32(gameInfoAcknowledgement.UpdateMethodCode);
                    _CurrentGameInfo.AutoExitFlag = Convert.ToInt32(gameInfoAcknowledgement.AutoExitFlag);
                    _CurrentGameInfo.HideFlag = Convert.ToInt32(gameInfoAcknowledgement.HideFlag);
                    AldeNo.Logger.Instance.Debug("GameInfoLaunchAcknowledgement: " );
                   
                    break;

                case UpdateServertoWelvelioLuacherCommands.GameInfoUpdateAcknowledgement:
                    GameInfoUpdateAcknowledgement gameInfoUpdateAcknowledgement =
                        (GameInfoUpdateAcknowledgement)pack.Data;

                    _CurrentGameInfo.RepositoryUrl = gameInfoUpdateAcknowledgement.RepositoryServerAddress;
                    _CurrentGameInfo.TrackerUrl = gameInfoUpdateAcknowledgement.TrackerAddress;

                    AldeNo.Logger.Instance.Debug("GameInfoUpdateAcknowledgement");
                    break;

                case UpdateServertoWelvelioLuacherCommands.ServiceInfoDisplayAcknowledgement:
                    ServiceInfoDisplayAcknowledgement servicecInfoDisplayAcknowledgement =
                        (ServiceInfoDisplayAcknowledgement)pack.Data;
                    // skin file
                    _CurrentGameInfo.SkinName = servicecInfoDisplayAcknowledgement.SkinName;
                    _CurrentGameInfo.FullDownloadUrl = servicecInfoDisplayAcknowledgement.FullDownloadUrl;
                    _CurrentGameInfo.PostPageUrl = servicecInfoDisplayAcknowledgement.PostPageUrl;
                    _CurrentGameInfo.FullDownloadSize = servicecInfoDisplayAcknowledgement.FullDownloadSize;
                    _CurrentGameInfo.FullDownloadVersion = servicecInfoDisplayAcknowledgement.FullDownloadVersion;
                    _CurrentGameInfo.FullDownloadType = Convert.ToInt32(servicecInfoDisplayAcknowledgement.FullDownloadType);
                    AldeNo.Logger.Instance.Debug("ServiceInfoDisplayAcknowledgement");
                    // The post page value is also parsed as XML: plain text becomes one
                    // ("postpage", text) entry, while tagged text gives one entry per element.
                    // Text that is not valid XML, such as a bare ampersand, makes the reader throw
                    // after the fields above are already set.
                    SetGameInfoByParsingResult(Fenberia.Data.Models.Update.GameInfoKind.PostPage, servicecInfoDisplayAcknowledgement.PostPageUrl);
                    break;

                case UpdateServertoWelvelioLuacherCommands.GameInfoLanguageAcknowledgement:
                    GameInfoLanguageAcknowledgement gameInfoLanguageAcknowledgement = (GameInfoLanguageAcknowledgement)pack.Data;

                    //Language pak
                    _CurrentGameInfo.GameLaunguageArgument = gameInfoLanguageAcknowledgement.GameLanguageArgument;
                    _CurrentGameInfo.GameLaunguagePak = gameInfoLanguageAcknowledgement.GameLanguagePak;
                    // The raw strings are kept above and then each is parsed with its own starting
                    // kind, so elements in the pak string that come before any container element
                    // are filed under GameLanguagePak.
                    SetGameInfoByParsingResult(Fenberia.Data.Models.Update.GameInfoKind.GameLanguage,
                                               gameInfoLanguageAcknowledgement.GameLanguageArgument);
                    SetGameInfoByParsingResult(Fenberia.Data.Models.Update.GameInfoKind.GameLanguagePak,
                                               gameInfoLanguageAcknowledgement.GameLanguagePak);
                    AldeNo.Logger.Instance.Debug("GameInfoLanguageAcknowledgement");
                    break;

                case UpdateServertoWelvelioLuacherCommands.CompanyInfoAcknowledgement:
                    CompanyInfoAcknowledgement companyInfoAcknowledgement = (CompanyInfoAcknowledgement)pack.Data;
                    _CurrentGameInfo.LicenseVersion = Convert.ToInt32(companyInfoAcknowledgement.LicenseVersion);
                    _CurrentGameInfo.CompanyName = companyInfoAcknowledgement.CompanyName;
                    AldeNo.Logger.Instance.Debug("CompanyInfoAcknowledgement");
                    break;
                case UpdateServertoWelvelioLuacherCommands.GameInfoExeEnableAcknowledgement:
                    GameInfoExeEnableAcknowledgement gameInfoExeEnableAcknowledgement = (GameInfoExeEnableAcknowledgement)pack.Data;
                    _CurrentGameInfo.ExeEnableFlag = Convert.ToInt32(gameInfoExeEnableAcknowledgement.ExeEnableFlag);
                    AldeNo.Logger.Instance.Debug("GameInfoExeEnableAcknowledgement");
                    break;
                case UpdateServertoWelvelioLuacherCommands.GameInfoLevelUpdateAcknowledgement:
                    GameInfoLevelUpdateAcknowledgement gameInfoLevelUpdateAcknowledgement =
                        (GameInfoLevelUpdateAcknowledgement)pack.Data;
                    
                    // Only the XML is taken from this reply; no field is assigned directly.
                    SetGameInfoByParsingResult(Fenberia.Data.Models.Update.GameInfoKind.GameLevelUpdate,
                        gameInfoLevelUpdateAcknowledgement.GameLevelUpdate);
                    AldeNo.Logger.Instance.Debug("GameInfoLevelUpdateAcknowledgement");
                    break;
                default:
                    AldeNo.Logger.Instance.Debug("receive packet command was not founds.");
                    break;
            }
        }
        #endregion Process

        #region SetGameInfoByParsingResult()
        /// <summary>
        /// Parses an XML fragment from a reply into _CurrentGameInfo, the bandwidth properties, the
        /// delete list and the region info. infoType starts as the kind the caller passed and is
        /// reassigned by some container elements, so later elements that fall to the default case
        /// are filed under the last container seen. MoveToAttribute leaves the reader where it was
        /// when a name is absent, so Value then still holds the previous node's value, and
        /// converting such a value or empty text to a number throws.
        /// </summary>
        private void SetGameInfoByParsingResult(Fenberia.Data.Models.Update.GameInfoKind infoType, string argument)
        {
            var xrs = new XmlReaderSettings();
            xrs.IgnoreWhitespace = true;
            // Fragment conformance accepts several top-level elements or a bare text value, and
            // ignoring whitespace keeps indentation from turning into nodes.
            xrs.ConformanceLevel = ConformanceLevel.Fragment;

            // The post page kind is handled on its own: no element name has a meaning there, and
            // everything is stored as name-text pairs in MapInfo[PostPage].
            if (infoType == Fenberia.Data.Models.Update.GameInfoKind.PostPage)
            {
                using (var reader = XmlReader.Create(new StringReader(argument), xrs))
                {
                    while (reader.Read())
                    {
                        // Parsing information
                        if (reader.IsStartElement())
                        {
                            // MapInfo entries may start as null and are created on first use; the
                            // lists only grow, so parsing the same reply twice into one GameInfo
                            // stores each pair twice.
                            if (_CurrentGameInfo.MapInfo[infoType] == null)
                            {
                                _CurrentGameInfo.MapInfo[infoType] = new List<KeyValuePair<string, string>>();
                            }
                            // ReadString returns the element's text up to its first child or end
                            // tag and moves the reader past that text; for example
                            // <notice>a</notice> adds ("notice", "a").
                            _CurrentGameInfo.MapInfo[infoType].Add(new KeyValuePair<string, string>(reader.Name, reader.ReadString()));
                        }
                        else if (reader.NodeType == XmlNodeType.Text)
                        {
                            if (_CurrentGameInfo.MapInfo[infoType] == null)
                            {
                                _CurrentGameInfo.MapInfo[infoType] = new List<KeyValuePair<string, string>>();
                            }
                            // A bare text value, with no enclosing element, is stored under the
                            // fixed key postpage.
                            _CurrentGameInfo.MapInfo[infoType].Add(new KeyValuePair<string, string>(GameInfoRootNameGamePostPage, reader.Value));
                        }
                    }
                }
                return;
            }

            // All other kinds go through one switch on the element name; wrapper elements need no
            // handling of their own, because the next Read visits their children.
            using (var reader = XmlReader.Create(new StringReader(argument), xrs))
            {
                while (reader.Read())
                {
                    // Only start elements are examined here; end tags and text are skipped by the
                    // loop, and text is taken through ReadString inside the cases.
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            // delete and cligate_server store nothing themselves; their children
                            // are matched by their own cases as Read reaches them.
                            case GameInfoRootNameDelete:
                                break;

                            
                            case GameInfoRootNameCligateServer:
                                break;

                            // file, folder and url elements each add one entry of their kind to
                            // _DeleteInfoList; an empty element gives an empty Path.
                            case GameInfoElementNameFile:
                                string fileName = reader.ReadString();

                                _DeleteInfoList.Add(new DeleteInfo()
                                {
                                    DeleteInfoType = DeleteInfoType.FILE,
                                    Path = fileName
                                });
                                break;

                            case GameInfoElementNameFolder:
                                string folderName = reader.ReadString();

                                _DeleteInfoList.Add(new DeleteInfo()
                                {
                                    DeleteInfoType = DeleteInfoType.FOLDER,
                                    Path = folderName
                                });
                                break;

                            case GameInfoElementNameUrl:
                                string url = reader.ReadString();

                                _DeleteInfoList.Add(new DeleteInfo()
                                {
                                    DeleteInfoType = DeleteInfoType.URL,
                                    Path = url
                                });
                                break;

                            case GameInfoRootNameCheckBeforeRun:
                                // Switches like this one are true only for the exact lower-case
                                // text on; a missing use attribute leaves the reader on the
                                // element, whose empty Value gives false.
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.CheckBeforeRun = reader.Value == GameInfoElementValueOn;
                                break;

                            case GameInfoRootNameConvertInfo:

                                // Each MoveToAttribute jumps straight to its name from the current
                                // element, so the order of these three attributes in the XML does
                                // not matter.
                                reader.MoveToAttribute(GameInfoElementNameGameId);
                                _CurrentGameInfo.ConvertGameId = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameUrl);
                                _CurrentGameInfo.ConvertSetupUrl = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameRedirect);
                                _CurrentGameInfo.IsRedirect = reader.Value == GameInfoElementValueOn;
                                break;

                            // Worked example: <max_bandwidth web_download="100" p2p_upload="20"
                            // p2p_download="50"/> sets the web download cap to 100, the P2P upload
                            // cap to 20 and the P2P download cap to 50.
                            case GameInfoRootNameMaxBandwidth:

                                reader.MoveToAttribute(GameInfoElementNameWebDownload);
                                MaxWebDownloadBandwidth = Convert.ToInt32(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameP2pUpload);
                                MaxP2pUploadBandwidth = Convert.ToInt32(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameP2pdownload);
                                MaxP2pDownloadBandwidth = Convert.ToInt32(reader.Value);
                                break;

                            case GameInfoRootName64BitExecution:
                                reader.MoveToAttribute(GameInfoRootName64BitExecution);
                                // The use switch decides IsSupport64BitGameClient, and path is
                                // stored as given.
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.IsSupport64BitGameClient = reader.Value == GameInfoElementValueOn;

                                reader.MoveToAttribute(GameInfoElementNamePath);
                                _CurrentGameInfo.Game64BitClientPath = reader.Value;
                                break;


                            case GameInfoRootNameInstallerArgs:

                                // The element's text, not an attribute, becomes InstallArgs.
                                _CurrentGameInfo.InstallArgs = reader.ReadString();
                                break;

                            case GameInfoRootNameApigateServer:
                                // Read first steps to the next node and the attributes below are
                                // taken from that node, so the server entry is read from the first
                                // node after the apigate_server start tag, whitespace being
                                // ignored.
                                reader.Read();
                                reader.MoveToAttribute(GameInfoElementNameId);
                                //Bug 20965 - 다른 회사의 정보를 가져오고있음.
                                if (Convert.ToUInt32(reader.Value) != _GameCompanyId)
                                {
                                    break;
                                }
                                // Reached only when the id equals the one from Initialize, so
                                // CompanyId gets the same value back; for example id 3 with
                                // _GameCompanyId 3 stores host, port and program id, while id 4
                                // leaves them untouched.
                                _CurrentGameInfo.CompanyId = Convert.ToInt32(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameIp);
                                _CurrentGameInfo.ApiGateHost = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNamePort);
                                _CurrentGameInfo.ApiGatePort = Convert.ToUInt16(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameProgramid);
                                _CurrentGameInfo.ApiGateProgramId = Convert.ToUInt16(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameAppid);
                                break;

                            // Same company filter as above, but the attributes are read from the
                            // company element itself and fill the CliGate fields and AppId.
                            case GameInfoElementNameCompany:
                                reader.MoveToAttribute(GameInfoElementNameId);
                                //Bug 20965 - 다른 회사의 정보를 가져오고있음.
                                if (Convert.ToUInt32(reader.Value) != _GameCompanyId)
                                {
                                    break;
                                }
                                _CurrentGameInfo.CompanyId = Convert.ToInt32(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameIp);
                                _CurrentGameInfo.CliGateHost = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNamePort);
                                _CurrentGameInfo.CliGatePort = Convert.ToUInt16(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameProgramid);
                                _CurrentGameInfo.CliGateProgramId = Convert.ToUInt16(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameAppid);
                                _CurrentGameInfo.AppId = reader.Value;
                                break;

                            case GameInfoRootNameLauncherService:
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                if (reader.Value == GameInfoElementValueOn)
                                {
                                }
                                break;

                            case GameInfoRootNameNoDiffNoCompress:
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.IsNoDiffNoCompress = reader.Value == GameInfoElementValueOn;
                                break;

                            case GameInfoRootNameTestControl:
                                // The four attribute strings are passed unconverted, leaving their
                                // interpretation to TestInfo.SetTestModeState.
                                reader.MoveToAttribute(GameInfoElementNameType);
                                string type = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameState);
                                var state = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameBadge);
                                var badge = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameExternal);
                                var external = reader.Value;

                                _CurrentGameInfo.TestInfo.SetTestModeState(type, state, badge, external);
                                break;

                            case GameInfoElementNameNoRoleUrl:
                                // The element's text becomes the guide URL of TestInfo.
                                _CurrentGameInfo.TestInfo.GuideUrl = reader.ReadString();
                                break;

                            case GameInfoRootNameHotfix:
                                // version must be integer text; other text, or the empty value
                                // left when the attribute is missing, throws and fails the reply.
                                reader.MoveToAttribute(GameInfoElementNameVersion);
                                _CurrentGameInfo.HotFixVersion = Convert.ToInt32(reader.Value);
                                break;

                            case GameInfoRootNameGatheringPcinfo:
                                // Both the use switch and the gv number come from this one
                                // element, and gv must be integer text.
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.IsGatheringPcInfo = reader.Value == GameInfoElementValueOn;
                                reader.MoveToAttribute(GameInfoElementNameGv);
                                _CurrentGameInfo.GatheringVersion = Convert.ToInt32(reader.Value);
                                break;

                            case GameInfoRootNameGameServer:
                                // game_server and game_server_ex store nothing themselves;
                                // MoveToNextAttribute only moves within the current element, and
                                // the next Read still reaches their children.
                                reader.MoveToNextAttribute();
                                break;

                            case GameInfoElementNameInfo: // game_server

                                // info entries are filtered by companyid like the company entries;
                                // each matching entry passes name, ip and port as strings to
                                // SetGameServerInfo, one call per entry.
                                reader.MoveToAttribute(GameInfoElementNameCompanyId);
                                //Bug 20965 - 다른 회사의 정보를 가져오고있음.
                                if (Convert.ToUInt32(reader.Value) != _GameCompanyId)
                                {
                                    break;
                                }
                                _CurrentGameInfo.CompanyId = Convert.ToInt32(reader.Value);
                                reader.MoveToAttribute(GameInfoElementNameInfoName);
                                string name = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameIp);
                                string ip = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNamePort);
                                string port = reader.Value;
                                _CurrentGameInfo.GameServerInfo.SetGameServerInfo(name, ip, port);

                                reader.MoveToNextAttribute();
                                break;

                            case GameInfoRootNameGameServerEx:
                                reader.MoveToNextAttribute();
                                break;

                            case GameInfoElementNameLanguageArgument:
                                // Records use_only and format for GameLanguage in MapAttribute and
                                // switches infoType to GameLanguage, so language-code elements
                                // that follow are filed under that kind by the default case.
                                reader.MoveToAttribute(GameInfoElementNameUseOnly);
                                string useOnly = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameFormat);
                                string format = reader.Value;
                                reader.MoveToFirstAttribute();
                                infoType = Fenberia.Data.Models.Update.GameInfoKind.GameLanguage;
                                if (_CurrentGameInfo.MapAttribute[infoType] == null)
                                {
                                    _CurrentGameInfo.MapAttribute[infoType] = new List<KeyValuePair<string, string>>();
                                }
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(
                                    GameInfoElementNameUseOnly,
                                    useOnly));
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(
                                    GameInfoElementNameFormat,
                                    format));
                                break;

                            case GameInfoRootNameRegion:
                                // The region format and each region's name, value and appid go
                                // into _RegionInfo, which Initialize resets.
                                reader.MoveToAttribute(GameInfoElementNameFormat);
                                _RegionInfo.Format = reader.Value;
                                break;

                            case GameInfoElementNameRegion:

                                reader.MoveToAttribute(GameInfoElementNameInfoName);
                                string regionName = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameValue);
                                string value = reader.Value;
                                reader.MoveToAttribute(GameInfoElementNameAppid);
                                string id = reader.Value;

                                _RegionInfo.RegionList.Add(new RegionSpec()
                                {
                                    Name = regionName,
                                    Value = value,
                                    AppId = id
                                });

                                break;

                            case GameInfoRootNameSteamInfo:
                                reader.MoveToAttribute(GameInfoElementNameAppid);
                                _CurrentGameInfo.SteamAppId = reader.Value;
                                break;

                            case GameInfoRootNameServiceEnable:
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.ServiceEnable = reader.Value == GameInfoElementValueOn;
                                break;

                            case GameInfoRootNameWebUpdate:
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                _CurrentGameInfo.WebUpdating = reader.Value == GameInfoElementValueOn;
                                break;

                            case GameInfoElementNameMailTemplate:
                                // mail_template stores nothing itself; it only retargets infoType
                                // so that its child elements reach MapInfo[MailTemplate] through
                                // the default case.
                                infoType = Fenberia.Data.Models.Update.GameInfoKind.MailTemplate;

                                break;

                            case GameInfoRootNameGameLanguagePak:
                                // Worked example: <game_language_pak
                                // type="full"><ko>k.pak</ko></game_language_pak> adds ("type",
                                // "full") to MapAttribute[GameLanguagePak] and then, through the
                                // default case, ("ko", "k.pak") to MapInfo[GameLanguagePak].
                                infoType = Fenberia.Data.Models.Update.GameInfoKind.GameLanguagePak;
                                if (_CurrentGameInfo.MapAttribute[infoType] == null)
                                {
                                    _CurrentGameInfo.MapAttribute[infoType] = new List<KeyValuePair<string, string>>();
                                }
                                reader.MoveToAttribute(GameInfoElementNameType);
                                var type2 = reader.Value;
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(GameInfoElementNameType, type2));

                                break;

                            case GameInfoRootNameGamePostPage:
                                // Inside the general parse, a postpage element only retargets
                                // infoType, so its children are stored under PostPage by the
                                // default case.
                                infoType = Fenberia.Data.Models.Update.GameInfoKind.PostPage;
                                break;

                            case GameInfoRootNameGameLevelUpdate:
                                // Adds use, total and format for GameLevelUpdate in that order; a
                                // pair is added for each name whether or not the attribute is
                                // present.
                                infoType = Fenberia.Data.Models.Update.GameInfoKind.GameLevelUpdate;
                                if (_CurrentGameInfo.MapAttribute[infoType] == null)
                                {
                                    _CurrentGameInfo.MapAttribute[infoType] = new List<KeyValuePair<string, string>>();
                                }
                                reader.MoveToAttribute(GameInfoElementNameUse);
                                var useAttribute = reader.Value;
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(
                                    GameInfoElementNameUse,
                                    useAttribute));
                                reader.MoveToAttribute(GameInfoElementNameTotal);
                                var totalAttribute = reader.Value;
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(
                                    GameInfoElementNameTotal,
                                    totalAttribute));
                                reader.MoveToAttribute(GameInfoElementNameFormat);
                                var formatAttribute = reader.Value;
                                _CurrentGameInfo.MapAttribute[infoType].Add(new KeyValuePair<string, string>(
                                    GameInfoElementNameFormat,
                                    formatAttribute));
                                break;

                            default:
                                // Any element without a case lands here and is stored with its
                                // text under the current infoType; elements read before any
                                // container element go under the kind the caller passed.
                                if (_GameInfoElementNameLanguages.Contains(reader.Name, StringComparer.OrdinalIgnoreCase))
                                {
                                    
                                    if (_CurrentGameInfo.MapInfo[infoType] == null)
                                    {
                                        _CurrentGameInfo.MapInfo[infoType] = new List<KeyValuePair<string, string>>();
                                    }
                                    _CurrentGameInfo.MapInfo[infoType].Add(new KeyValuePair<string, string>(reader.Name, reader.ReadString()));
                                }
                                else
                                {
                                    if (_CurrentGameInfo.MapInfo[infoType] == null)
                                    {
                                        _CurrentGameInfo.MapInfo[infoType] = new List<KeyValuePair<string, string>>();
                                    }
                                    _CurrentGameInfo.MapInfo[infoType].Add(new KeyValuePair<string, string>(reader.Name, reader.ReadString()));
                                    
                                }
                                break;
                        }
                    }
                }
                if (reader != null)
                    reader.Close();
            }
        }
        #endregion 

        #region Release
        // 해제 메소드
        public void Release()
        {
            // Only closes the socket; queued requests and the GameInfo stay as they are. A running
            // service loop stops once it sees an empty queue with no connected socket, while a
            // still-queued request makes its next send reconnect.
            Disconnect();
        }

        // 서버와의 연결을 끊기 위한 메소드
        private void Disconnect()
        {
            // 연결이 되어있는 겨웅에만.
            if (_Socket != null)
            {
                // Shutdown ends both directions before Close; a failure there reaches the caller
                // as a new exception of the same type, after the finally block has closed the
                // socket and cleared the field.
                try
                {
                    // 소켓을 종료
                    _Socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                    throw new SocketException();
                }
                catch (ObjectDisposedException)
                {
                    throw new ObjectDisposedException(null);
                }
                finally
                {
                    _Socket.Close();
                    _Socket = null;
                }
            }
        }
        #endregion

        #region Get

        // 버전 정보를 요청하기 위한 메소드 입니다.
        private bool GetVersionInfoReleaseRequest(string gameKey)
        {
            // This is the release-version request the service loop sends for
            // VersionInfoReleaseRequest.
            VersionInfoReleaseRequest release = new VersionInfoReleaseRequest() { GameId = gameKey };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.VersionInfoReleaseRequest,
                release);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }

        //국가별 게임어 데이터
        private bool GetLanguage(string gameKey)
        {
            // Sends the same language request as GetGameInfoLanguageRequest, so its reply also
            // goes through the GameInfoLanguageAcknowledgement case of Process.
            GameInfoLanguageRequest release = new GameInfoLanguageRequest() { GameId = gameKey };

            PacketPack _Pack = PacketPack.Factory(
                (ushort)WelvelioLuacherToUpdateServerCommands.GameInfoLanguageRequest,
                release);
            byte[] buffer = Serialize(_Pack);

            return SocketSendReceive(buffer);
        }
        #endregion

        #region SocketSendReceive
        /// <summary>
        /// Sends one framed request and processes one reply on the shared socket, reconnecting
        /// first when no socket is connected. Returns true once a reply has been read and passed to
        /// Process, even when Deserialize rejected it; returns false when an async result is
        /// missing, the socket was cleared during the receive or any exception occurs. Calls share
        /// one byte stream, and in this file only the service loop makes them, one after another.
        /// </summary>
        private bool SocketSendReceive(byte[] sendBuffer)
        {
            try
            {
                // When Connect fails, _Socket is null and the BeginSend below throws, so the catch
                // turns a failed reconnect into false. Called from the service loop, this Connect
                // finds _ServiceRunning set and does not start a second loop.
                if (_Socket == null || !_Socket.Connected)
                {
                    Connect();
                }

                // Send code
                var sAsyncResult = _Socket.BeginSend(sendBuffer, 0, sendBuffer.Length, SocketFlags.None, null, null);
                if (sAsyncResult == null) return false;
                // The waits here have no time limit, so this call returns only when the send or
                // receive completes or fails.
                sAsyncResult.AsyncWaitHandle.WaitOne();
                _Socket.EndSend(sAsyncResult);


                // Receive code
                var buffer = new byte[4096];
                var rAsyncResult = _Socket.BeginReceive(buffer, 0, 4096, SocketFlags.None, null, null);
                if (rAsyncResult == null) return false;
                rAsyncResult.AsyncWaitHandle.WaitOne();

                // Disconnect on another thread may have cleared the field while the receive was
                // waiting; returning here avoids calling EndReceive on null.
                if (_Socket == null) return false;

                var length = _Socket.EndReceive(rAsyncResult);
                // A reply can be longer than the buffer or come in several reads: its first two
                // bytes give its whole length, so read on until all of it is here.
                while (length > 0 && (length < 2 || length < BitConverter.ToUInt16(buffer, 0)))
                {
                    // Worked example: if the first read returns 1000 bytes whose header says 6000,
                    // the buffer is resized to 6000, keeping the first 1000 bytes, and Receive
                    // fills from offset 1000 until length reaches 6000. After a one-byte read the
                    // header cannot be read yet, so reading goes on without resizing.
                    if (length >= 2 && buffer.Length < BitConverter.ToUInt16(buffer, 0))
                        Array.Resize(ref buffer, BitConverter.ToUInt16(buffer, 0));
                    var read = _Socket.Receive(buffer, length, buffer.Length - length, SocketFlags.None);
                    // A zero-byte read means the peer closed the connection; the partial reply is
                    // then handed to Deserialize as it stands, which rejects it when it holds
                    // fewer than 8 bytes.
                    if (read == 0) break;
                    length += read;
                }

                // process received packet
                PacketPack packet = Deserialize(buffer, length);
                Process(packet);

                return true;
                
            }
            catch (Exception ex)
            {
                // Every failure, including a failed reconnect, a null frame from Serialize or an
                // exception while applying the reply, is logged here and yields false.
                Logger.Instance.Error(ex);
            }
            return false;

        }
        #endregion

        #region TAP
        /// <summary>
        /// Connects if needed, queues nine requests for gameId under a fresh Guid and blocks a
        /// task, polling every 100 ms, until the service loop has marked each of them Completed.
        /// Completes with _CurrentGameInfo as filled by the replies, or faults with SocketException
        /// when the connection cannot be made or any of the nine requests failed; cancelling token
        /// removes the queued batch and cancels the task.
        /// </summary>
        public Task<Fenberia.Data.GameInfo> GetGameAsync(
            string gameId,
            CancellationToken token,
            Fenberia.Data.Models.Update.UpdateInfoType infoType)
        {
            // Passing the token to StartNew cancels the task without running the body if it is
            // cancelled before start; once running, the token is only checked in the polling loop.
            var gameinfoTask = new TaskFactory<Fenberia.Data.GameInfo>().StartNew(() =>
            {
                if (_Socket == null || !_Socket.Connected)
                {
                    // Connect starts the service loop the first time; when it returns false the
                    // task faults at once and nothing is queued.
                    if (!Connect()) throw new SocketException(-1);
                }

                // The reference is taken before any reply arrives; Process fills this same object,
                // so its values are in place when it is returned, unless Initialize replaced
                // _CurrentGameInfo in between.
                var gameinfo = _CurrentGameInfo;
                // One Guid marks all nine requests of this call, so completion, failure and
                // removal apply to this batch only, even when other calls' requests share the
                // queue.
                var requestGuid = Guid.NewGuid();
                // The service loop always takes the first incomplete request, so these are sent in
                // this order, after any requests queued earlier.
                var item = new List<US4Request>()
                {
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.GameInfoLauncherRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.ServiceInfoDisplayRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.CompanyInfoRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.GameInfoUpdateRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.GameInfoExeEnableRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.VersionInfoReleaseRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.GameInfoLanguageRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.GameInfoLevelUpdateRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    },
                    new US4Request()
                    {
                        Command = WelvelioLuacherToUpdateServerCommands.VersionInfoForwardRequest,
                        GameId = gameId,
                        Guid = requestGuid
                    }
                };
                // 명령을 쓰레드 전역변수에 Queue에 추가한다.
                lock (Requests)
                {
                    // Adding the whole batch under the lock keeps the loop and other callers from
                    // seeing it half added.
                    Requests.AddRange(item);
                }
                // 작업 완료 확인
                while (true)
                {
                    lock (Requests)
                    {
                        // Completed is set even for failed requests, so this wait ends whether
                        // each request succeeded or not; failures are checked afterwards through
                        // _FailedRequests.
                        if (Requests.Where(p => p.Guid == requestGuid).All(p => p.Completed))
                        {
                            break;
                        }
                    }
                    // On cancellation the whole batch is removed, including a request the loop may
                    // be sending at that moment, and any failure mark is dropped before
                    // OperationCanceledException is thrown.
                    if (token.IsCancellationRequested)
                    {
                        lock (Requests)
                        {
                            Requests.RemoveAll(p => p.Guid == requestGuid);
                            _FailedRequests.Remove(requestGuid);
                        }
                        token.ThrowIfCancellationRequested();
                    }
                    // Completion is noticed at most about 100 ms after the last reply is
                    // processed.
                    Thread.Sleep(100);
                }

                // 결과를 보낸 작업을 제거한다.
                lock (Requests)
                {
                    // Only this batch is removed; completed requests of other calls stay until
                    // their own caller removes them.
                    var removeItems = Requests.Where(p => p.Guid == requestGuid && p.Completed).ToList();
                    Requests.RemoveAll(p => removeItems.Contains(p) == true);
                    // One failure mark turns the whole batch into a SocketException, although the
                    // replies that did succeed have already been written into the GameInfo.
                    if (_FailedRequests.Remove(requestGuid)) throw new SocketException(-1);
                }
                // Returns the same object the replies were written into.
                return gameinfo ?? new Fenberia.Data.GameInfo();

            }, token);

            return gameinfoTask;
        }
        #endregion TAP

        /// <summary>
        /// Single consumer of Requests: repeatedly takes the first incomplete request, sends it
        /// through its Get method, records a failure by Guid and marks it Completed. It idles with
        /// 100 ms delays while nothing is pending and ends only when the queue is empty and no
        /// socket is connected. Being async void, it runs on the caller's thread until its first
        /// delay and no caller can await it.
        /// </summary>
        private async void ProcessRequestService()
        {
            // Checking and setting the flag under the lock keeps two Connect calls from both
            // starting a loop.
            lock (Requests)
            {
                if (_ServiceRunning) return;
                _ServiceRunning = true;
            }
            while (true)
            {
                US4Request request;
                lock (Requests)
                {
                    // Finished requests stay in the list until their GetGameAsync call removes
                    // them, so the count reaches 0 only after callers have collected their
                    // batches; a connected socket with an empty queue keeps the loop idling.
                    if (Requests.Count == 0)
                    {
                        if (_Socket == null || !_Socket.Connected)
                        {
                            AldeNo.Logger.Instance.Info("Requests is 0");
                            _ServiceRunning = false;
                            break;
                        }
                    }
                    // Earliest incomplete request first, so batches run in the order they were
                    // queued; the request is handled after the lock is released, so GetGameAsync
                    // can poll and queue while a reply is awaited.
                    request = Requests.FirstOrDefault(p => p.Completed == false);
                }

                if (request != null)
                {
                    AldeNo.Logger.Instance.Info(string.Format("{0} {1} : start", request.Command, request.GameId));
                    // Each case calls the matching Get method, which returns only after the reply
                    // is processed; a false result is recorded before Completed is set, so a
                    // waiting GetGameAsync sees the failure mark by the time it sees completion.
                    switch (request.Command)
                    {
                        case WelvelioLuacherToUpdateServerCommands.GameInfoLauncherRequest:
                            if (!GetGameInfoLauncherRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.ServiceInfoDisplayRequest:
                            if (!GetServiceInfoDisplayRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.CompanyInfoRequest:
                            if (!GetCompanyInfoResuest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.GameInfoLanguageRequest:
                            if (!GetGameInfoLanguageRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.GameInfoExeEnableRequest:
                            if (!GetGameInfoExeEnableRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.GameInfoUpdateRequest:
                            if (!GetGameInfoUpdateRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.VersionInfoReleaseRequest:
                            if (!GetVersionInfoReleaseRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.GameInfoLevelUpdateRequest:
                            if (!GetGameInfoLevelUpdateRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        case WelvelioLuacherToUpdateServerCommands.VersionInfoForwardRequest:
                            if (!GetVersionInfoForwardRequest(request.GameId)) MarkFailed(request);
                            request.Completed = true;
                            break;
                        default:
                            AldeNo.Logger.Instance.Info(string.Format("{0} {1} : default...", request.Command, request.GameId));
                            break;
                    }
                    AldeNo.Logger.Instance.Info(string.Format("{0} {1} : completed", request.Command, request.GameId));
                }
                else
                {
                    // With nothing pending, the loop waits 100 ms without holding a thread instead
                    // of spinning.
                    await Task.Delay(100);
                }
            }
        }

        /// <summary>
        /// Records the request's batch Guid under the queue lock; one failure is enough for
        /// GetGameAsync to throw for the whole batch, and further failures in the same batch add
        /// nothing because the set holds each Guid once.
        /// </summary>
        private void MarkFailed(US4Request request)
        {
            lock (Requests)
            {
                _FailedRequests.Add(request.Guid);
            }
        }
    }
}

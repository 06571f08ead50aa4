using System.Collections.Generic;
using Fenberia.Data.Models.Update;

namespace Fenberia.Data
{
    /// <summary>
    /// A game's update metadata as the update info server reports it: versions, repository, flags,
    /// and the key/value lists parsed from its XML arguments, looked up by <see cref="GameInfoKind"/>.
    /// </summary>
    public partial class GameInfo
    {
        public string GameId { get; set; }
        public string GameName { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int LicenseVersion { get; set; }

        public string UpdateServerAddress { get; set; }
        public string UpdateServerAddress2 { get; set; }
        public string RepositoryUrl { get; set; }
        public string TrackerUrl { get; set; }

        public int GlobalVersion { get; set; }
        /// <summary>
        /// Above zero it overrides GlobalVersion as the version to update to.
        /// </summary>
        public int ForceGV { get; set; }
        public int DownloadIndex { get; set; }
        public int P2PEnableFlag { get; set; }
        public int P2PPeerCount { get; set; }
        public int MultiVersionUpdateMode { get; set; }
        public string FileInfoHashValue { get; set; }
        public int DirectUpdateThreshold { get; set; }
        public int SequentialUpdateThreshold { get; set; }
        public int TotalDownloadFileCount { get; set; }
        public VersionInfoForward VersionInfoForward { get; set; } = new VersionInfoForward();

        public string ExeFileName { get; set; }
        public string ExeArgument { get; set; }
        public int AutoUpdateFlag { get; set; }
        public int AutoExeFlag { get; set; }
        public int AutoExitFlag { get; set; }
        public int AutoSeparateUpdateFlag { get; set; }
        public int AutoInstallFlag { get; set; }
        public int UpdateMethodCode { get; set; }
        public int HideFlag { get; set; }
        public int ExeEnableFlag { get; set; }

        public string SkinName { get; set; }
        public string FullDownloadUrl { get; set; }
        public string PostPageUrl { get; set; }
        public long FullDownloadSize { get; set; }
        public string FullDownloadVersion { get; set; }
        public int FullDownloadType { get; set; }

        public string GameLaunguageArgument { get; set; }
        public string GameLaunguagePak { get; set; }

        public bool CheckBeforeRun { get; set; }
        public string ConvertGameId { get; set; }
        public string ConvertSetupUrl { get; set; }
        public bool IsRedirect { get; set; }
        public bool IsSupport64BitGameClient { get; set; }
        public string Game64BitClientPath { get; set; }
        public string InstallArgs { get; set; }
        public string ApiGateHost { get; set; }
        public ushort ApiGatePort { get; set; }
        public ushort ApiGateProgramId { get; set; }
        public string CliGateHost { get; set; }
        public ushort CliGatePort { get; set; }
        public ushort CliGateProgramId { get; set; }
        public string AppId { get; set; }
        public bool IsNoDiffNoCompress { get; set; }
        public int HotFixVersion { get; set; }
        public bool IsGatheringPcInfo { get; set; }
        public int GatheringVersion { get; set; }
        public string SteamAppId { get; set; }
        public bool ServiceEnable { get; set; }
        public bool WebUpdating { get; set; }

        public GameTestInfo TestInfo { get; } = new GameTestInfo();

        /// <summary>The test info, under the name the role checks read it by.</summary>
        public GameTestInfo Test => TestInfo;
        public GameServerInfo GameServerInfo { get; } = new GameServerInfo();

        /// <summary>
        /// Child elements of an info argument (name, text), by kind; a kind never set reads null.
        /// </summary>
        public GameInfoKindMap MapInfo { get; } = new GameInfoKindMap();

        /// <summary>
        /// Attributes of an info argument's root element (name, value), by kind; null when unset.
        /// </summary>
        public GameInfoKindMap MapAttribute { get; } = new GameInfoKindMap();
    }

    public class GameInfoKindMap
    {
        private readonly Dictionary<GameInfoKind, List<KeyValuePair<string, string>>> _Map = new Dictionary<GameInfoKind, List<KeyValuePair<string, string>>>();

        public List<KeyValuePair<string, string>> this[GameInfoKind kind]
        {
            get { return _Map.TryGetValue(kind, out var list) ? list : null; }
            set { _Map[kind] = value; }
        }
    }

    /// <summary>
    /// The forward (next) version the server announces ahead of release.
    /// </summary>
    public class VersionInfoForward
    {
        public string GameId { get; set; }
        public uint ForwardVersion { get; set; }
        public uint ForwardDirectUpdateThreshold { get; set; }
        public string ForwardFileInfoHashValue { get; set; }
        public uint ForwardMultiVersionUpdateMode { get; set; }
        public uint ForwardSequentialUpdateThreshold { get; set; }
        public uint P2PEnableFlag { get; set; }
        public uint P2PPeerCount { get; set; }
    }

    public class GameTestInfo
    {
        public string TestType { get; private set; }
        public string State { get; private set; }
        public string Badge { get; private set; }
        public string External { get; private set; }
        public string GuideUrl { get; set; }

        public void SetTestModeState(string type, string state, string badge, string external)
        {
            TestType = type;
            State = state;
            Badge = badge;
            External = external;
        }

        /// <summary>TestType read as a test kind; None for a type the launcher does not know.</summary>
        public Enums.TestType Type => System.Enum.TryParse(TestType, true, out Enums.TestType type) ? type : Enums.TestType.None;

        /// <summary>State read as a test status; None for a state the launcher does not know.</summary>
        public Enums.TestStatus Status => System.Enum.TryParse(State, true, out Enums.TestStatus status) ? status : Enums.TestStatus.None;

        /// <summary>Role numbers besides the launcher's own that the test admits.</summary>
        public List<int> Roles { get; set; } = new List<int>();

        /// <summary>The board where testers answer the survey; null when the test has none.</summary>
        public string FanboxId { get; set; }

        /// <summary>The board is outside the launcher when External is set ("1" or "true").</summary>
        public bool IsExternalFanbox => External == "1" || string.Equals(External, "true", System.StringComparison.OrdinalIgnoreCase);
    }

    public class GameServerInfo
    {
        public List<GameServer> Servers { get; } = new List<GameServer>();

        public void SetGameServerInfo(string name, string ip, string port)
        {
            Servers.Add(new GameServer { Name = name, Ip = ip, Port = port });
        }
    }

    public class GameServer
    {
        public string Name { get; set; }
        public string Ip { get; set; }
        public string Port { get; set; }
    }
}

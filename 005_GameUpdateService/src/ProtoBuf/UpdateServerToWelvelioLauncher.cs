using System.Collections.Generic;
using ProtoBuf;

namespace UpdateServerToWelvelioLauncher
{
    /// <summary>
    /// Acknowledgements of the update info server, one per request; the packet's command is the
    /// matching UpdateServertoWelvelioLuacherCommands value.
    /// </summary>
    [ProtoContract]
    public class CompanyInfoAcknowledgement
    {
        [ProtoMember(1)] public uint LicenseVersion { get; set; }
        [ProtoMember(2)] public string CompanyName { get; set; }
    }

    [ProtoContract]
    public class ServiceInfoGameListAcknowledgement
    {
        [ProtoMember(1)] public List<string> GameIdList { get; set; } = new List<string>();
    }

    [ProtoContract]
    public class GameInfoLaunchAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public string GameName { get; set; }
        [ProtoMember(3)] public string ExeFileName { get; set; }
        [ProtoMember(4)] public string ExeArgument { get; set; }
        [ProtoMember(5)] public string UpdateServerAddress2 { get; set; }
        [ProtoMember(6)] public uint AutoUpdateFlag { get; set; }
        [ProtoMember(7)] public uint AutoExeFlag { get; set; }
        [ProtoMember(8)] public uint AutoSeparateUpdateFlag { get; set; }
        [ProtoMember(9)] public uint AutoInstallFlag { get; set; }
        [ProtoMember(10)] public uint UpdateMethodCode { get; set; }
        [ProtoMember(11)] public uint AutoExitFlag { get; set; }
        [ProtoMember(12)] public uint HideFlag { get; set; }
    }

    [ProtoContract]
    public class GameInfoUpdateAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public string RepositoryServerAddress { get; set; }
        [ProtoMember(3)] public string TrackerAddress { get; set; }
    }

    [ProtoContract]
    public class GameInfoExeEnableAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public uint ExeEnableFlag { get; set; }
    }

    [ProtoContract]
    public class ServiceInfoDisplayAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public string SkinName { get; set; }
        [ProtoMember(3)] public string FullDownloadUrl { get; set; }
        [ProtoMember(4)] public string PostPageUrl { get; set; } = string.Empty;
        [ProtoMember(5)] public long FullDownloadSize { get; set; }
        [ProtoMember(6)] public string FullDownloadVersion { get; set; }
        [ProtoMember(7)] public uint FullDownloadType { get; set; }
    }

    [ProtoContract]
    public class VersionInfoReleaseAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public uint GlobalVersion { get; set; }
        [ProtoMember(3)] public uint DownloadFileIndex { get; set; }
        [ProtoMember(4)] public uint P2PEnableFlag { get; set; }
        [ProtoMember(5)] public uint P2PPeerCount { get; set; }
        [ProtoMember(6)] public uint MultiVersionUpdateMode { get; set; }
        [ProtoMember(7)] public string FileInfoHashValue { get; set; }
        [ProtoMember(8)] public uint DirectUpdateThreshold { get; set; }
        [ProtoMember(9)] public uint SequentialUpdateThreshold { get; set; }
        [ProtoMember(10)] public uint TotalDownloadFileCount { get; set; }
    }

    [ProtoContract]
    public class VersionInfoForwardAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public uint ForwardVersion { get; set; }
        [ProtoMember(3)] public uint P2PEnableFlag { get; set; }
        [ProtoMember(4)] public uint P2PPeerCount { get; set; }
        [ProtoMember(5)] public uint ForwardMultiVersionUpdateMode { get; set; }
        [ProtoMember(6)] public string ForwardFileInfoHashValue { get; set; }
        [ProtoMember(7)] public uint ForwardDirectUpdateThreshold { get; set; }
        [ProtoMember(8)] public uint ForwardSequentialUpdateThreshold { get; set; }
    }

    [ProtoContract]
    public class GameInfoLanguageAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public string GameLanguageArgument { get; set; } = string.Empty;
        [ProtoMember(3)] public string GameLanguagePak { get; set; } = string.Empty;
    }

    [ProtoContract]
    public class GameInfoLevelUpdateAcknowledgement
    {
        [ProtoMember(1)] public string GameId { get; set; }
        [ProtoMember(2)] public string GameLevelUpdate { get; set; } = string.Empty;
    }
}

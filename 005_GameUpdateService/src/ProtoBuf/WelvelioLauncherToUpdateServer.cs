using ProtoBuf;

namespace WelvelioLauncherToUpdateServer
{
    /// <summary>
    /// Requests the launcher sends to the update info server; each goes in a packet whose command
    /// is the matching WelvelioLuacherToUpdateServerCommands value.
    /// </summary>
    [ProtoContract]
    public class CompanyInfoRequest
    {
    }

    [ProtoContract]
    public class ServiceInfoGameListRequest
    {
        [ProtoMember(1)] public uint CompanyId { get; set; }
    }

    [ProtoContract]
    public class GameInfoLaunchRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class GameInfoUpdateRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class GameInfoExeEnableRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class ServiceInfoDisplayRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class VersionInfoReleaseRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class VersionInfoForwardRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class GameInfoLanguageRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }

    [ProtoContract]
    public class GameInfoLevelUpdateRequest
    {
        [ProtoMember(1)] public string GameId { get; set; }
    }
}

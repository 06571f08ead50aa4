/*
 * Command numbers for the launcher/update-server exchange. Each acknowledgement shares its
 * request's value from 0 to 9, so a reply can be matched to its request by number.
 */
namespace GameUpdateService.ProtoBuf
{
    enum WelvelioLuacherToUpdateServerCommands : int
    {
        CompanyInfoRequest = 0,
        ServiceInfoGameListRequest = 1,
        GameInfoLauncherRequest = 2,
        GameInfoUpdateRequest = 3,
        GameInfoExeEnableRequest = 4,
        ServiceInfoDisplayRequest = 5,
        VersionInfoReleaseRequest = 6,
        VersionInfoForwardRequest = 7,
        GameInfoLanguageRequest = 8,
        GameInfoLevelUpdateRequest = 9,
        /// <summary>
        /// Max is one past the last real command, so it equals the command count and is not itself
        /// a command.
        /// </summary>
        Max = 10
    }

    enum UpdateServertoWelvelioLuacherCommands : int
    {
        CompanyInfoAcknowledgement = 0,
        ServiceInfoGameListAcknowledgement = 1,
        GameInfoLauncherAcknowledgement = 2,
        GameInfoUpdateAcknowledgement = 3,
        GameInfoExeEnableAcknowledgement = 4,
        ServiceInfoDisplayAcknowledgement = 5,
        VersionInfoReleaseAcknowledgement = 6,
        VersionInfoForwardAcknowledgement = 7,
        GameInfoLanguageAcknowledgement = 8,
        GameInfoLevelUpdateAcknowledgement = 9,
        Max = 10
    }

    /// <summary>
    /// Server result codes: 0 means success, 1 to 8 are specific failures, and SystemError stands
    /// apart at 999.
    /// </summary>
    internal enum UpdateServerReasonCodes
    {
        ReasonSuccess = 0,
        InvalidId = 1,
        UpdateServerUpdating = 2,
        InvalidPacketParams = 3,
        InvalidFileType = 4,
        FileOperationFail = 5,
        InvalidInfoFileSize = 6,
        ReloadInfoFileFail = 7,
        InfoFileUpdating = 8,

        SystemError = 999
    }
}

using NP.Sdk.Core;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Platform error codes; each has the number of the platform code of the same name.</summary>
    public enum NPErrorCode
    {
        None = NCPlatformErrorCodes.None,
        AccountNotFound = NCPlatformErrorCodes.AccountNotFound,
        InvalidPassword = NCPlatformErrorCodes.InvalidPassword,
        AccountIsFreezed = NCPlatformErrorCodes.AccountIsFreezed,
        IpAuthCodeRequired = NCPlatformErrorCodes.IpAuthCodeRequired,
        IpAuthCodeMismatch = NCPlatformErrorCodes.IpAuthCodeMismatch,
        IpAuthCodeExpired = NCPlatformErrorCodes.IpAuthCodeExpired,
        InvalidSession = NCPlatformErrorCodes.InvalidSession,
        SecondaryAuthRequired = NCPlatformErrorCodes.SecondaryAuthRequired,
        UnderMaintenance = NCPlatformErrorCodes.UnderMaintenance
    }
}

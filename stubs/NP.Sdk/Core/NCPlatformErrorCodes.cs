// Stand-in for the platform SDK (NP.Sdk.Core): error codes the stand-in platform answers with.
namespace NP.Sdk.Core
{
    public enum NCPlatformErrorCodes
    {
        None = 0,
        AccountNotFound = 1000,
        InvalidPassword = 1001,
        AccountIsFreezed = 1002,
        IpAuthCodeRequired = 1003,
        IpAuthCodeMismatch = 1004,
        IpAuthCodeExpired = 1005,
        InvalidSession = 1006,
        SecondaryAuthRequired = 1007,
        UnderMaintenance = 1008,
        AccountQQViaUsernameKick = 1010,
        UserIdNameWordComplianceCheckFailed = 1020,
        UserIdNameHamardCheckFailed = 1021,
        UserIdNameUseExistUserIdName = 1022
    }
}

namespace Fenberia.Data.Enums
{
    /// <summary>Outcome of a secondary authentication request.</summary>
    public enum SecAuthResult
    {
        None,
        Success,
        Approved,
        Authenticated,
        AlreadyRequested,
        Rejected,
        Canceled,
        Timeout,
        AuthenticationTimeout,
        AuthenticationFail,
        Blocked,
        DeviceError,
        DeviceNotFound,
        InvalidDevice,
        INTERNAL_ERROR
    }
}

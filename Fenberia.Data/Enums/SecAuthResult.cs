namespace Fenberia.Data.Enums
{
    /// <summary>Outcome of a secondary authentication request.</summary>
    public enum SecAuthResult
    {
        None,
        Success,
        Authenticated,
        Canceled,
        Timeout,
        AuthenticationTimeout,
        AuthenticationFail,
        DeviceError,
        DeviceNotFound,
        InvalidDevice,
        INTERNAL_ERROR
    }
}

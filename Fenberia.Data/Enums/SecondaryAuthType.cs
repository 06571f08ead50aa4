namespace Fenberia.Data.Enums
{
    /// <summary>The second sign-in step an account is asked for.</summary>
    public enum SecondaryAuthType
    {
        None,
        DeviceSecondaryAuth,
        IpAuthCode,
        GoogleOTP,
        Fido,
        DeviceAuth = DeviceSecondaryAuth,
        Otp = GoogleOTP
    }
}

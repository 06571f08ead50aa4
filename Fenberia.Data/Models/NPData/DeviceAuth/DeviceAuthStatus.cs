namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>Whether this device is registered for the account and how many devices are and may be.</summary>
    public class DeviceAuthStatus
    {
        public bool IsRegisteredDevice { get; set; }

        public int RegisteredDeviceCount { get; set; }

        public int RegisterationCountLimit { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>Whether the status could be read, whether this device is registered for the account and how many devices are and may be.</summary>
    public class DeviceAuthStatus
    {
        /// <summary>False when the status could not be read.</summary>
        public bool IsSuccess { get; set; }

        public bool IsRegisteredDevice { get; set; }

        public int RegisteredDeviceCount { get; set; }

        public int RegisterationCountLimit { get; set; }
    }
}

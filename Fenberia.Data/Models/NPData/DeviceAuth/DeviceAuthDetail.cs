using Fenberia.Data.Enums;

namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>A sign-in approval sent from this device for a pending device request.</summary>
    public class DeviceAuthDetail
    {
        public SecondaryAuthType AuthType { get; set; }

        public string FromDeviceId { get; set; }

        public DeviceAuthRequest AuthRequest { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>Answer to a device registration; Data is set on failure too.</summary>
    public class DeviceRegisterResult
    {
        public bool Success { get; set; }

        public DeviceRegistration Data { get; set; } = new DeviceRegistration();
    }
}

namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>Answer to a device registration; Data is set on failure too.</summary>
    public class DeviceRegisterResult
    {
        public bool Success { get; set; }

        public DeviceRegistration Data { get; set; } = new DeviceRegistration();

        /// <summary>The service's code for a refused registration; null on success.</summary>
        public string ErrorCode { get; set; }
    }
}

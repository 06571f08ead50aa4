namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>State of the current device request; Data is only set when Success is true.</summary>
    public class DeviceAuthStateResult
    {
        public bool Success { get; set; }

        public DeviceAuthRequest Data { get; set; }

        public DeviceAuthResponse Response { get; set; } = new DeviceAuthResponse();
    }
}

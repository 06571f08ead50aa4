namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>What the registered device answered to the request.</summary>
    public class DeviceAuthResponse
    {
        public bool IsApprove { get; set; }

        public int ResultStatus { get; set; }
    }
}

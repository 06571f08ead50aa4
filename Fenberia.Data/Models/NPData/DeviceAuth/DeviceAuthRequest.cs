namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    /// <summary>A pending request to approve a sign-in on the account's registered device.</summary>
    public class DeviceAuthRequest
    {
        public string RequestId { get; set; }

        public string UserId { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData.DeviceAuth
{
    public class DeviceRegistration
    {
        /// <summary>Empty when the registration failed.</summary>
        public string Uuid { get; set; } = string.Empty;
    }
}

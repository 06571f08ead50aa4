namespace Fenberia.Data.Models.NPData
{
    /// <summary>Country the client's address is located in.</summary>
    public class GeolocationResponse
    {
        public string CountryCode { get; set; }
    }
}

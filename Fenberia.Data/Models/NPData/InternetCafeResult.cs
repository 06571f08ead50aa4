namespace Fenberia.Data.Models.NPData
{
    /// <summary>Whether the client plays from a registered internet cafe, and which.</summary>
    public class InternetCafeResult
    {
        public bool IsInternetCafe { get; set; }

        public int InternetCafeId { get; set; }
    }
}

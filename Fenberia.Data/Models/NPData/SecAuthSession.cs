namespace Fenberia.Data.Models.NPData
{
    /// <summary>A session's second-factor request.</summary>
    public class SecAuthSession
    {
        public string SessionId { get; set; }

        public string AuthRequest { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData
{
    /// <summary>The platform's approval of a second-factor request.</summary>
    public class SecondaryAuthApproveResult
    {
        public string SessionId { get; set; }
    }
}

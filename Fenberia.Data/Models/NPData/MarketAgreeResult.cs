namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to recording the account's consent to marketing for an app.</summary>
    public class MarketAgreeResult
    {
        public bool Result { get; set; }

        public string AppId { get; set; }
    }
}

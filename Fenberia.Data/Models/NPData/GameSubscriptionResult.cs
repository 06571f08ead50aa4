namespace Fenberia.Data.Models.NPData
{
    /// <summary>A return code of zero or below means the account holds a subscription to the game.</summary>
    public class GameSubscriptionResult
    {
        public string ReturnCode { get; set; }
    }
}

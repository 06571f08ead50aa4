namespace Fenberia.Data
{
    /// <summary>How a game is sold: free games need no subscription, the others need one for their product.</summary>
    public class BusinessModel
    {
        public BusinessModelKind Kind { get; set; }

        public string ProductId { get; set; }
    }
}

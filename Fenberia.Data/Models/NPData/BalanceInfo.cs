namespace Fenberia.Data.Models.NPData
{
    /// <summary>One balance of an account: the paid amount and the total with bonus.</summary>
    public class BalanceInfo
    {
        public string CurrencyGroup { get; set; }

        public long Balance { get; set; }

        public long Total { get; set; }
    }
}

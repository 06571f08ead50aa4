namespace Fenberia.Data.Models.NPData
{
    /// <summary>Play time an internet cafe bought for a game and what is left of it.</summary>
    public class InternetCafeChargeResult
    {
        public long TotalAmount { get; set; }

        public long AmountBalance { get; set; }
    }
}

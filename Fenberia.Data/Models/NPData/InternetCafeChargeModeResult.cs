namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to switching an internet cafe's multi-charge mode.</summary>
    public class InternetCafeChargeModeResult
    {
        public bool Result { get; set; }

        public int MultiChargeOn { get; set; }
    }
}

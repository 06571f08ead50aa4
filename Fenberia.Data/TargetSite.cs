namespace Fenberia.Data
{
    /// <summary>The site a game is served from, by region code (the two-letter ISO code where there is one).</summary>
    public class TargetSite
    {
        public static readonly TargetSite CHN = new TargetSite { Region = "CN" };

        public static readonly TargetSite GBL = new TargetSite { Region = "GBL" };

        public string Region { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Currency pools balances are kept in.</summary>
    public enum CurrencyGroups
    {
        Alliance,
        Covenant,
        REDCANDLE,
        JP,
        Global
    }
}

namespace Fenberia.Data.Models.NPData
{
    public enum SecondaryAuthResultStatus
    {
        Pending,
        Success,
        Rejected,
        Expired
    }
}

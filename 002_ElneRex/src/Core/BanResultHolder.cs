/*
 * Stores one ban result in a static field shared across the process; it stays null until assigned.
 */
namespace Core
{
    internal sealed class BanResultHolder
    {
        internal static Fenberia.Data.Models.NPData.BanResult BanResult;
    }
}

using NPVirtualCurrencyService;

namespace ElneRex
{
    /// <summary>
    /// Outside service clients shared by the whole launcher; each is created once, on first use of this class.
    /// </summary>
    public static class GlobalServices
    {
        public static VirtualCurrencyService NPVirtualCurrencyService { get; } = new VirtualCurrencyService();
    }
}

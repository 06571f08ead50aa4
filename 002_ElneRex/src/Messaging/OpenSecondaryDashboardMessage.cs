/*
 * A data-free MvvmLight message whose type alone is the signal.
 */
namespace ElneRex.Messaging
{
    using GalaSoft.MvvmLight.Messaging;

    public class OpenSecondaryDashboardMessage : MessageBase
    {
        
    }
}

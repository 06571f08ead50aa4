/*
 * An MvvmLight message carrying one VerifyIpAuthCodeEvent, either form initialization or an
 * auth-code error, fixed at construction.
 */
namespace ElneRex.Messaging
{
    using GalaSoft.MvvmLight.Messaging;

    public class VerifyIpAuthCodeMessage : MessageBase
    {
        public enum VerifyIpAuthCodeEvent
        {
            FormInitialized,
            AuthCodeError
        }

        private readonly VerifyIpAuthCodeEvent _event;

        public VerifyIpAuthCodeMessage(VerifyIpAuthCodeEvent @event)
        {
            _event = @event;
        }

        public VerifyIpAuthCodeEvent Event
        {
            get { return _event; }
        }
    }
}

using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.Common
{
    /// <summary>
    /// The launcher's shared messenger (MvvmLight's default one, also registered as IMessenger).
    /// </summary>
    public static class MessagesHelper
    {
        public static IMessenger Instance => Messenger.Default;
    }
}

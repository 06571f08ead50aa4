/*
 * View model for a window that tells the user an account is connected. Outside design mode, the
 * constructor runs ProcessService, which sets up the OK command and, for the KR and TW regions
 * only, fills in the link text and an asynchronously fetched link URI. SetParam then takes the
 * account id and builds the message from a masked form of that id. Both the OK command and the
 * Escape key send a string through the default Messenger.
 */
using System.Windows.Input;
using Fenberia.Data;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.ViewModels
{
    public class ConnectedAccountWindowViewModel : WindowViewModelBase
    {
        private string _disconnectMessage;
        private string _hyperlinkText;
        private string _hyperlinkUri;
        private string _accountId;
        private string _message;

        public ConnectedAccountWindowViewModel()
        {
            // In the designer, the fields get sample resource strings and the constructor returns
            // early, so OKCommand stays unset.
            if (IsInDesignMode)
            {
                Message = Fenberia.Data.Resources.NXLString(9707);
                HyperlinkText = Fenberia.Data.Resources.NXLString(9925);
                DisconnectMessage = Fenberia.Data.Resources.NXLString(10020);
                HyperlinkUri = Fenberia.Data.Resources.NXLString(10069);
                return;
            }

            ProcessService();
        }

        public string Message
        {
            get { return _message; }
            set { Set(()=>Message,ref _message,value); }
        }

        public string HyperlinkText
        {
            get { return _hyperlinkText; }
            set { Set(()=>HyperlinkText,ref _hyperlinkText,value); }
        }

        public string HyperlinkUri
        {
            get { return _hyperlinkUri; }
            set { Set(()=>HyperlinkUri,ref _hyperlinkUri,value); }
        }

        public ICommand OKCommand { get; set; }

        public string DisconnectMessage
        {
            get { return _disconnectMessage; }
            set { Set(()=>DisconnectMessage,ref _disconnectMessage,value); }
        }

        public override void SetParam(object parameter)
        {
            // The cast throws if the parameter is not a string, while a null value passes through
            // to Mask.
            _accountId = (string) parameter;

            var accountName = AccountNameFormatter.Mask(_accountId);

            var template = (string) Fenberia.Data.Resources.Strings.ConnectedAccountMessage;

            // One substring of the template is replaced before formatting, and the masked name
            // then fills the single format argument.
            Message = string.Format(
                template.Replace(Fenberia.Data.Resources.NXLString(9695), Fenberia.Data.Resources.NXLString(9700)),
                accountName);
        }

        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            var e = obj as KeyEventArgs;

            if (e == null)
            {
                return;
            }

            // Other keys are ignored.
            if (e.Key == Key.Escape)
            {
                Messenger.Default.Send(Fenberia.Data.Resources.NXLString(9445));
            }
        }

        /// <summary>
        /// Because this is async void, the constructor returns at the first await, and any
        /// exception from GetUrlAsync does not reach the caller. HyperlinkUri is set later and
        /// raises its change notification through Set.
        /// </summary>
        private async void ProcessService()
        {
            // OKCommand is assigned before any await, so it already exists when the constructor
            // returns.
            OKCommand = new RelayCommand(() => Messenger.Default.Send(Fenberia.Data.Resources.NXLString(10444)));

            var region = ServiceInfoProvider.ServiceInfo.Region;
            var networkType = ServiceInfoProvider.ServiceInfo.NetType;
            var regionType = region.Type;

            if (regionType == ServiceRegionType.KR)
            {
                HyperlinkText = (string) Fenberia.Data.Resources.Strings.ConnectedAccountLinkKR;

                // A Real network selects one URL key, and every other network type selects the
                // other.
                var urlKey = networkType == ServiceNetworks.Real
                    ? Fenberia.Data.Resources.NXLString(42434)
                    : Fenberia.Data.Resources.NXLString(42315);

                HyperlinkUri = await ServiceInfoProvider.ServiceInfo.GetUrlAsync(urlKey, true);
            }
            else if (regionType == ServiceRegionType.TW)
            {
                HyperlinkText = (string) Fenberia.Data.Resources.Strings.ConnectedAccountLinkTW;

                var urlKey = networkType == ServiceNetworks.Real
                    ? Fenberia.Data.Resources.NXLString(42709)
                    : Fenberia.Data.Resources.NXLString(42616);

                HyperlinkUri = await ServiceInfoProvider.ServiceInfo.GetUrlAsync(urlKey, true);
            }
        }
    }
}

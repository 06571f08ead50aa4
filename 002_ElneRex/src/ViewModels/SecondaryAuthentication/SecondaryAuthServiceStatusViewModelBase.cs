/*
 * Base view model for a secondary authentication service's status panel, with WPF-bindable
 * properties that raise change notifications through Set. It holds an AuthInfo that must carry two
 * usable URIs. Switching IsInUse picks which of those URIs becomes current and makes WPF re-check
 * command availability. The open command checks a URI with CanOpenAuthService, then runs
 * OpenAuthService, which by default shows a modal web browser dialog while the main window is
 * marked busy. Subclasses supply OnLoadedAsync, which LoadedAsyncCommand runs, and may override
 * opening and validation.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Fenberia.Controls.Infrastructure;
using Fenberia.Data;
using JetBrains.Annotations;
using Fenberia.Infrastructure;
using AldeNo;
using ElneRex;
using ElneRex.ViewModels;


namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public abstract class SecondaryAuthServiceStatusViewModelBase : AppViewModelBase
    {
        /// <summary>
        /// Shared main window state: it gives access to the dialog service, the busy flag and the
        /// dashboard flag.
        /// </summary>
        protected readonly MainWindowViewModel MainWindowViewModel;
        
        private string _title;
        private bool _isInUse;
        private string _serviceActionText;
        private ICommand _openAuthServiceCommand;
        private ICommand _loadedAsyncCommand;
        private UriInfo _currentAuthUriInfo;
        private AuthInfo _authInfo;
        private string _pageViewName;
        private string _name;
        private string _description;
        private string _message;
        private bool _isEnabled;
        private bool _isAuthenticated;
        
        protected SecondaryAuthServiceStatusViewModelBase([NotNull] MainWindowViewModel mainWindowViewModel)
        {
            // A null argument fails here, so later uses of MainWindowViewModel need no null
            // checks.
            MainWindowViewModel = mainWindowViewModel ?? throw new ArgumentNullException(nameof(mainWindowViewModel));

            // The command's CanExecute goes through the virtual CanOpenAuthService, so subclasses
            // can tighten when the open action is enabled.
            OpenAuthServiceCommand = new AsyncRelayCommand<UriInfo>(RunOpenAuthService, CanOpenAuthService);
            LoadedAsyncCommand = new AsyncRelayCommand(OnLoadedAsync);
        }

        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        public bool IsInUse
        {
            get { return _isInUse; }
            set
            {
                Set(() => IsInUse, ref _isInUse, value);
                // AuthInfo must be set before IsInUse, because this line reads it. For example,
                // true selects AuthInfo.ConnectingUri and false selects AuthInfo.DisconnectUri.
                CurrentAuthUriInfo = value ? AuthInfo.ConnectingUri : AuthInfo.DisconnectUri;
                
                // WPF only re-evaluates CanExecute when asked, so this refreshes the enabled state
                // of commands such as OpenAuthServiceCommand after the current URI changes.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string ServiceActionText
        {
            get { return _serviceActionText; }
            set { Set(() => ServiceActionText, ref _serviceActionText, value); }
        }

        public UriInfo CurrentAuthUriInfo
        {
            get { return _currentAuthUriInfo; }
            set { Set(() => CurrentAuthUriInfo, ref _currentAuthUriInfo, value); }
        }

        public ICommand OpenAuthServiceCommand
        {
            get { return _openAuthServiceCommand; }
            set { Set(() => OpenAuthServiceCommand, ref _openAuthServiceCommand, value); }
        }

        public ICommand LoadedAsyncCommand
        {
            get { return _loadedAsyncCommand; }
            set { Set(() => LoadedAsyncCommand, ref _loadedAsyncCommand, value); }
        }

        public AuthInfo AuthInfo
        {
            get { return _authInfo; }
            set
            {
                // Validation runs before Set. An invalid value throws and leaves the previous
                // AuthInfo in place, with no change notification raised.
                ValidateAuthInfo(value);
                Set(() => AuthInfo, ref _authInfo, value);
            }
        }
        
        public string PageViewName
        {
            get { return _pageViewName; }
            set { Set(() => PageViewName, ref _pageViewName, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        public string Description
        {
            get { return _description; }
            set { Set(() => Description, ref _description, value); }
        }

        public string Message
        {
            get { return _message; }
            set { Set(() => Message, ref _message, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(() => IsEnabled, ref _isEnabled, value); }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set { Set(() => IsAuthenticated, ref _isAuthenticated, value); }
        }

        /// <summary>
        /// The service is in use for the account.
        /// </summary>
        public bool IsActive => IsInUse;

        /// <summary>
        /// Tracks the page view named by PageViewName.
        /// </summary>
        protected void SendPageView()
        {
            GetService<IAppInsights>().TrackPageView(PageViewName);
        }

        /// <summary>
        /// Both null and empty strings count as no URI.
        /// </summary>
        protected static bool HasUri(string uri)
        {
            return !string.IsNullOrEmpty(uri);
        }

        protected virtual bool CanOpenAuthService(UriInfo uriInfo)
        {
            // By default this is true only when uriInfo is non-null and its DeviceReStart is
            // non-empty.
            return GetHasUri(uriInfo);
        }
        
        protected abstract Task OnLoadedAsync();
        
        /// <summary>
        /// This adapts the command's parameter to the virtual OpenAuthService, so overrides in
        /// subclasses take effect for the command.
        /// </summary>
        private async Task RunOpenAuthService(UriInfo d)
        {
            await OpenAuthService(d);
        }

        protected void CloseDashboard()
        {
            // Setting this flag on the main window closes the authentication dashboard.
            MainWindowViewModel.IsOpenAuthDashboard = false;
        }

        /// <summary>
        /// By default this shows the web dialog for the given URI. Subclasses can override it to
        /// add steps around ShowAuthService.
        /// </summary>
        protected virtual async Task OpenAuthService(UriInfo uriInfo)
        {
            await ShowAuthService(uriInfo);
        }

        protected async Task ShowAuthService(UriInfo uriInfo)
        {
            Logger.Instance.Info(nameof(ShowAuthService) + LogService.IN);
            
            // The loading UI stays up for as long as the modal dialog is open. If the dialog
            // throws, IsBusy is never cleared.
            MainWindowViewModel.IsBusy = true;
            
            // The dialog is modal with the main window as its owner. The browser loads
            // uriInfo.Value, and the window title comes from AuthInfo.WindowTitle.
            var dialogResult = MainWindowViewModel.DialogService.ShowDialog(
                MainWindowViewModel,
                new WebBrowserViewModel(uriInfo.Value) { Title = AuthInfo.WindowTitle });
            
            MainWindowViewModel.IsBusy = false;
            
            Logger.Instance.Info(nameof(ShowAuthService) + LogService.OUT);
        }

        protected bool GetHasUri(UriInfo uriInfo)
        {
            // The check uses the DeviceReStart member of the UriInfo, and a null UriInfo counts as
            // having no URI.
            return HasUri(uriInfo?.DeviceReStart);
        }

        protected virtual void ValidateAuthInfo(AuthInfo authInfo)
        {
            // A null AuthInfo is rejected with InvalidOperationException, not
            // ArgumentNullException.
            if (authInfo == null) throw new InvalidOperationException(nameof(authInfo));
            // Both URIs must pass GetHasUri, so the IsInUse setter can switch to either of them.
            if (GetHasUri(authInfo.DisconnectUri) == false) throw new InvalidOperationException("Can't open OireyUri");
            if (GetHasUri(authInfo.ConnectingUri) == false) throw new InvalidOperationException("Can't open OireyUri");
        }
    }
}

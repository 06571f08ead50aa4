/*
 * Backs a profile view by getting the launcher and service region from the launcher service, then
 * exposing the profile returned by the region's profile service, the launcher's profile links and
 * a command that opens a link in the launcher's browser. Setup starts in the constructor but
 * finishes asynchronously, so the profile service, the command and the links stay unset until a
 * launcher arrives. The profile is fetched when the view loads and again on each LauncherReady
 * event.
 */
using Fenberia.Data;
using GalaSoft.MvvmLight.CommandWpf;
using Fenberia.Controls.Infrastructure;
using CommonServiceLocator;
using ElneRex.Models;
using ElneRex.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    public class ProfileViewViewModel : LauncherViewModelBase
    {
        private Launcher _launcher = null;
        private ILauncherWebBrowser _webBrowser = null;
        private IMyProfileService _myProfileService = null;


        #region Bindable Properties
        private MyProfile _MyProfile = null;

        public MyProfile MyProfile
        {
            get { return _MyProfile; }
            set { Set(() => MyProfile, ref _MyProfile, value); }
        }


        private ServiceRegion _ServiceRegion;

        public ServiceRegion ServiceRegion
        {
            get { return _ServiceRegion; }
            set { Set(() => ServiceRegion, ref _ServiceRegion, value); }
        }


        public Profile ProfileUris
        {
            // Null until InitializeLauncher has stored a launcher, and it stays null if the
            // launcher service returned none.
            get { return _launcher?.GetProfileUris(); }
        }

        private async void LauncherService_LauncherReadyReadyState(object sender, EventArgs e)
        {
            await OnFetchMyProfile();
        }

        public ProfileViewViewModel()
        {
            // In the designer no services are resolved, so every dependent member keeps its null
            // default.
            if (!IsInDesignMode)
            {
                // Not awaited, so the constructor returns before the launcher is fetched and the
                // fields it sets are filled in later.
                InitializeLauncher();
                ServiceLocator.Current.GetInstance<ILauncherService>().LauncherReady += LauncherService_LauncherReadyReadyState;
            }
        }

        private async void InitializeLauncher()
        {
            VisualStateString = string.Empty;

            _launcher = await ServiceLocator.Current.GetInstance<ILauncherService>().GetLauncherAsync();
            _webBrowser = ServiceLocator.Current.GetInstance<ILauncherWebBrowser>();

            ServiceRegion = ServiceLocator.Current.GetInstance<ILauncherService>().ServiceRegion;

            // Without a launcher the command and profile service stay null, so OnFetchMyProfile
            // returns at once and OpenPopupCommand stays null.
            if (_launcher != null)
            {
                OpenPopupCommand = new AsyncRelayCommand<ProfileUriInfo>(BrowserOpenCallback);
                // The profile links are read from the launcher, which is known only now.
                RaisePropertyChanged(() => ProfileUris);

                // The provider chooses the profile service from the region read above.
                _myProfileService = MyProfileProvider.Create(ServiceRegion);
            }
        }

        private async Task OnFetchMyProfile()
        {
            // Runs both from OnLoaded and from LauncherReady, so the profile may be fetched twice;
            // the later result wins. Until the launcher is read there is no service; LauncherReady
            // fetches again.
            if (_myProfileService == null) return;
            MyProfile = await _myProfileService.GetMyProfile();
        }
        #endregion

        #region Command Properties

        private ICommand _OpenPopupCommand;

        public ICommand OpenPopupCommand
        {
            get { return _OpenPopupCommand; }
            set { Set(() => OpenPopupCommand, ref _OpenPopupCommand, value); }
        }

        private string _visualStateString;



        public string VisualStateString
        {
            get { return _visualStateString; }
            // Unlike the Set-based properties, this raises PropertyChanged even when the new value
            // equals the old one.
            set
            {
                _visualStateString = value;
                RaisePropertyChanged(() => VisualStateString);
            }
        }

        #endregion

        #region Event Handlers

        private Task BrowserOpenCallback(ProfileUriInfo uriInfo)
        {
            // The link's IsPopup flag decides how the browser opens it.
            return _webBrowser.OpenBrowser(uriInfo, uriInfo.IsPopup);
        }

        #endregion

        protected override async void OnLoaded()
        {
            await OnFetchMyProfile();
            // Set after the fetch completes, and a null region gives a null state name.
            VisualStateString = ServiceRegion?.ToString();
        }

        protected override void OnUnloaded()
        {
        }
    }
}

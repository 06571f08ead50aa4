/*
 * Backs the sign-in window: it holds the values the window binds to, and each public setter that
 * goes through Set notifies the view of its change. At run time the constructor starts
 * RunSignInFlow, which reads the launcher and loads the lists and commands. When a token came on
 * the command line, that flow waits for the window to load and then signs in with the token. Every
 * sign-in path, whether typed credentials or a third-party token, ends in
 * HandleLoginValidationAsync, which either shows the failure or passes the result to SignIn.
 * SignInAsync is the last step: it saves the id when asked, records the chosen region and swaps
 * this window for the main one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core;
using ElneRex.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Formula.Services.ThirdPartySignIn.Data;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// These are static, so every instance of the view model shares one copy of each string
        /// instead of keeping its own per window.
        /// </summary>
        private static string WELNERIOExternalAgreeUrl;
        private static string NCTExternalLoginLiveUrl;
        private static string NCTExternalLoginRcUrl;
        private static string NCTActivateUserAccount;
        private static string IntegratedAccountIndex;
        private static string LineageGameIndex;
        private static string Lineage2GameIndex;

        /// <summary>
        /// Backing fields for the bound properties below; writing one directly skips the Set call,
        /// so the view is not told of the change.
        /// </summary>
        private IList<CommonData> accountTypeItems;
        private ICommand _CreateAccountCommand;
        private string password;
        private string errorMessageText;
        private ICommand _FindAccountCommand;
        private bool hasPasswordValue;
        private bool isInternetCafeValue;
        private bool isSaveUserIdValue;
        private bool isShowErrorButtonValue;
        private bool errorDialogShown;
        private string loginButtonLabel;
        private string loginNameText;
        private IList<PublishContinentData> publishContinentItems;
        private string resourceIdValue;
        private CommonData selectedAccountTypeValue;
        private PublishContinentData selectedPublishContinentValue;
        private ThirdPartyKind currentThirdPartyKind;
        private ServiceRegion serviceRegionValue;
        private bool isShowErrorMessageValue;
        private bool showPlusButtonValue;
        private WindowState signInWindowState;
        /// <summary>
        /// Starts as an empty string, so it is never null before its first assignment.
        /// </summary>
        private string socialLoginVisualState = string.Empty;
        private Launcher launcherValue;
        private string userIdValue;
        private string navigateErrorUrlValue;

        /// <summary>
        /// This setter does not notify the view, so a binding sees a new value only on a later
        /// refresh, such as the full RaisePropertyChanged at the end of RunSignInFlow.
        /// </summary>
        public Launcher Launcher
        {
            get { return launcherValue; }
            set { launcherValue = value; }
        }

        /// <summary>
        /// Set stores the value and notifies the view; the lambda names the property for that
        /// notification.
        /// </summary>
        public string LoginButtonText
        {
            get { return loginButtonLabel; }
            set { Set(() => LoginButtonText, ref loginButtonLabel, value); }
        }

        public string LoginName
        {
            get { return loginNameText; }
            set { Set(() => LoginName, ref loginNameText, value); }
        }

        /// <summary>
        /// Like Launcher, this setter raises no change notification.
        /// </summary>
        public string UserId
        {
            get { return userIdValue; }
            set { userIdValue = value; }
        }

        /// <summary>
        /// Only this class can assign this command, while the other commands have public setters.
        /// </summary>
        public ICommand MinimizeCommand { get; private set; }
        public ICommand CloseCommand { get; set; }
        public ICommand LoginCommand { get; set; }
        public ICommand FacebookLoginCommand { get; set; }
        public ICommand GoogleLoginCommand { get; set; }
        public ICommand AppleLoginCommand { get; set; }

        public bool IsShowErrorMessage
        {
            get { return isShowErrorMessageValue; }
            set { Set(() => IsShowErrorMessage, ref isShowErrorMessageValue, value); }
        }

        public bool IsShowErrorButton
        {
            get { return isShowErrorButtonValue; }
            set { Set(() => IsShowErrorButton, ref isShowErrorButtonValue, value); }
        }

        public string ErrorMessage
        {
            get { return errorMessageText; }
            set { Set(() => ErrorMessage, ref errorMessageText, value); }
        }

        public ICommand HideErrorMessageCommand { get; set; }

        public bool HasPassword
        {
            get { return hasPasswordValue; }
            set { Set(() => HasPassword, ref hasPasswordValue, value); }
        }

        public IList<CommonData> AccountTypes
        {
            get { return accountTypeItems; }
            set { Set(() => AccountTypes, ref accountTypeItems, value); }
        }

        public CommonData SelectedAccountType
        {
            get { return selectedAccountTypeValue; }
            set { Set(() => SelectedAccountType, ref selectedAccountTypeValue, value); }
        }

        public IList<PublishContinentData> PublishContinents
        {
            get { return publishContinentItems; }
            set { Set(() => PublishContinents, ref publishContinentItems, value); }
        }

        public PublishContinentData SelectedPublishContinent
        {
            get { return selectedPublishContinentValue; }
            set { Set(() => SelectedPublishContinent, ref selectedPublishContinentValue, value); }
        }

        public ICommand PasswordChangedCommand { get; set; }

        public bool IsSaveUserId
        {
            get { return isSaveUserIdValue; }
            set { Set(() => IsSaveUserId, ref isSaveUserIdValue, value); }
        }

        public ICommand CreateAccountCommand
        {
            get { return _CreateAccountCommand; }
            set { Set(() => CreateAccountCommand, ref _CreateAccountCommand, value); }
        }

        public ICommand FindAccountCommand
        {
            get { return _FindAccountCommand; }
            set { Set(() => FindAccountCommand, ref _FindAccountCommand, value); }
        }

        public ICommand OpenSavedIdsCommand { get; set; }

        public bool ShowPlusButton
        {
            get { return showPlusButtonValue; }
            set { Set(() => ShowPlusButton, ref showPlusButtonValue, value); }
        }

        public ServiceRegion ServiceRegion
        {
            get { return serviceRegionValue; }
            set { Set(() => ServiceRegion, ref serviceRegionValue, value); }
        }

        public string ResourceId { get { return resourceIdValue; } set { Set(() => ResourceId, ref resourceIdValue, value); } }

        public bool IsInternetCafe
        {
            get { return isInternetCafeValue; }
            set { Set(() => IsInternetCafe, ref isInternetCafeValue, value); }
        }

        /// <summary>
        /// This setter raises no change notification, so a bound view does not see a new value at
        /// once.
        /// </summary>
        public string NavigateErrorUrl
        {
            get { return navigateErrorUrlValue; }
            set { navigateErrorUrlValue = value; }
        }

        public ICommand NavigateErrorUrlCommand { get; set; }

        /// <summary>
        /// In the designer the constructor only fills sample values for the preview and then
        /// returns, so RunSignInFlow runs only at run time.
        /// </summary>
        public SignInWindowViewModel()
        {
            if (IsInDesignMode)
            {
                AccountTypes = new List<CommonData>
                {
                    new CommonData { Id = EmbeddedStrings.Lookup(14344), Name = EmbeddedStrings.Lookup(15514) },
                    new CommonData { Id = EmbeddedStrings.Lookup(14382), Name = EmbeddedStrings.Lookup(15523) },
                    new CommonData { Id = EmbeddedStrings.Lookup(14385), Name = EmbeddedStrings.Lookup(15530) },
                };
                // First() needs the list above to be non-empty; it holds three entries here, so
                // the first of them is preselected.
                SelectedAccountType = AccountTypes.First();

                // Any non-zero constant shows the plus button; only zero hides it.
                ShowPlusButton = ResourceReader.GetConstant(4940) != 0;
                LoginButtonText = EmbeddedStrings.Lookup(9633);
                ServiceRegion = ServiceRegions.NCS;
                return;
            }

            // Not awaited, because the method is async void: the constructor returns at once while
            // the flow goes on. The view can therefore bind before the lists and commands exist.
            RunSignInFlow();
        }

        private string selectedGameTitle;

        /// <summary>The page opened to create an account; when empty, the launcher's sign-up page is opened.</summary>
        public string SelectedGameTitle
        {
            get { return selectedGameTitle; }
            set { Set(() => SelectedGameTitle, ref selectedGameTitle, value); }
        }

        /// <summary>
        /// Casts the registered provider to the concrete locator on every read; a direct cast like
        /// this throws InvalidCastException if another implementation is registered.
        /// </summary>
        private LauncherServiceLocator Locator => (LauncherServiceLocator)GetService<ILauncherServiceProvider>();

        /// <summary>Completed once the window has loaded (OnLoaded).</summary>
        private readonly TaskCompletionSource<bool> windowLoaded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// The run-time start: takes the launcher the start read, then loads the lists and builds
        /// the commands (LoadingGameData); a token given on the command line signs in with it once
        /// the window is there, so finishing that sign-in closes it.
        /// </summary>
        private async void RunSignInFlow()
        {
            // Runs synchronously before the first await, so Launcher is already set by the time
            // the constructor returns.
            Launcher = LauncherService.Instance.GetLauncherInfomation();
            await LoadingGameData();
            // The ?. stops a null AppArgs instance from throwing; a null or empty token skips the
            // automatic sign-in.
            if (!string.IsNullOrEmpty(AppArgs.Instance?.ExAuthnToken))
            {
                // Waits until OnLoaded completes the task, so the automatic sign-in, which can
                // close this window, does not start before the window exists.
                await windowLoaded.Task;
                // The token result goes through the same validation as a manual sign-in, and the
                // returned bool is not used here.
                await HandleLoginValidationAsync(await Locator.LoginWithSocialMediaAsync(AppArgs.Instance.ExAuthnToken));
            }
            // The commands are built after the view has bound them, so every binding is read again.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Signs in: a third-party kind with the token (email) from its provider (section), any
        /// other kind with the id (email, else the typed LoginName) and the password box's
        /// password. The result goes on to HandleLoginValidationAsync.
        /// </summary>
        private async void LoginAsync(LoginType loginType, PasswordBox passwordBox, string email, string section)
        {
            // Set before the await, so the view shows the busy state while the request runs.
            IsBusy = true;
            // For example, SocialNetwork with email "t" and section "s" calls
            // LoginWithSocialMediaAsync("t", "s"). Any other type with an empty email sends
            // LoginName together with the box's password, which is null when no box was given.
            var result = loginType == LoginType.SocialNetwork
                ? await Locator.LoginWithSocialMediaAsync(email, section)
                : await Locator.LoginAsync(string.IsNullOrEmpty(email) ? LoginName : email, passwordBox?.Password);
            // Cleared after the request in every outcome, so a failed attempt also leaves the box
            // empty.
            if (passwordBox != null)
            {
                passwordBox.Password = string.Empty;
            }
            // Reset before the result is handled, so the window is no longer busy while a failure
            // message or the next step shows.
            IsBusy = false;
            await HandleLoginValidationAsync(result);
        }

        /// <summary>
        /// A failed validation shows its message and gives false; any other goes on to SignIn
        /// (the second step if one is asked for, then the main window).
        /// </summary>
        private async Task<bool> HandleLoginValidationAsync(ValidateResult validateResult)
        {
            // A null result is not treated as failed and goes on to SignIn like any other result.
            if (validateResult != null && validateResult.Status == ValidateResultStatus.Failed)
            {
                OnValidateResult(validateResult);
                return false;
            }
            return await SignIn(validateResult);
        }

        /// <summary>Shows a sign-in message at the top of the window.</summary>
        private void ShowMessageAsync(string message, ValidateMessageType messageType)
        {
            // messageType is not used, so every message type is shown the same way.
            ShowTopErrorMessage(message);
        }

        /// <summary>A second step was not completed: the half-made session is ended.</summary>
        private async void CancelSignIn()
        {
            // IsBusy goes false before the sign-out is awaited, so the window is usable again
            // while the session ends.
            IsBusy = false;
            await Locator.SignOutAsync();
        }

        /// <summary>Lets the user pick one of several remembered ids (SelectLoginIdDialog).</summary>
        private void InitializeAsync()
        {
            // The dialog opens with this view model and the current view passed to the dialog
            // manager.
            DialogManager.ShowDialog(typeof(SelectLoginIdDialogViewModel), this, ViewHolder.CurrentView);
        }

        /// <summary>
        /// Finishes a sign-in: remembers the id when asked to, keeps the chosen region and opens
        /// the main window in place of this one.
        /// </summary>
        private void SignInAsync()
        {
            // Both conditions must hold: if the box is ticked but LoginName is empty, nothing is
            // saved.
            if (IsSaveUserId && !string.IsNullOrEmpty(LoginName))
            {
                // The ?. passes a null id when no account type is selected.
                AccountManager.AddAccount(SelectedAccountType?.Id, LoginName, SelectedPublishContinent);
            }
            // Stored on the launcher service before navigating, so the region is already set when
            // the main view opens.
            LauncherService.SelectedPublishingContinent = SelectedPublishContinent;
            App.NavigateView(ConstHelper.MAIN_VIEW_NAME);
            // Closed only after navigation, so the main view is requested before this one goes
            // away.
            CloseView();
        }
    }
}

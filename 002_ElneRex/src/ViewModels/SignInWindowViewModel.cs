using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Core;
using Fenberia.Data;
using Fenberia.Data.Models;
using Formula.Services.ThirdPartySignIn.Data;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        private static string WELNERIOExternalAgreeUrl;
        private static string NCTExternalLoginLiveUrl;
        private static string NCTExternalLoginRcUrl;
        private static string NCTActivateUserAccount;
        private static string IntegratedAccountIndex;
        private static string LineageGameIndex;
        private static string Lineage2GameIndex;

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
        /// Starts as empty rather than null, so code that reads the visual state before any social
        /// login sets it gets an empty name, not a null reference.
        /// </summary>
        private string socialLoginVisualState = string.Empty;
        private Launcher launcherValue;
        private string userIdValue;
        private string navigateErrorUrlValue;

        public Launcher Launcher
        {
            get { return launcherValue; }
            // No change notification is raised, so anything bound to Launcher must read it after
            // it is assigned.
            set { launcherValue = value; }
        }

        public string LoginButtonText
        {
            get { return loginButtonLabel; }
            // Set raises PropertyChanged only when the value actually changes, so assigning the
            // same text again does not refresh the binding.
            set { Set(() => LoginButtonText, ref loginButtonLabel, value); }
        }

        public string LoginName
        {
            get { return loginNameText; }
            set { Set(() => LoginName, ref loginNameText, value); }
        }

        public string UserId
        {
            get { return userIdValue; }
            // The setter assigns the field directly and raises no change notification. A binding
            // to UserId will not update when code changes it after the view has read it.
            set { userIdValue = value; }
        }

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

        /// <summary>
        /// Setting this does not check that the value is one of AccountTypes. A binding can hold an
        /// item outside the list, or null.
        /// </summary>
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

        /// <summary>
        /// As with SelectedAccountType, nothing ties this value to the PublishContinents list.
        /// </summary>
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

        public string NavigateErrorUrl
        {
            get { return navigateErrorUrlValue; }
            // No change notification is raised. NavigateErrorUrl must be set before
            // NavigateErrorUrlCommand reads it; a later assignment does not update the view.
            set { navigateErrorUrlValue = value; }
        }

        public ICommand NavigateErrorUrlCommand { get; set; }

        /// <summary>
        /// Builds the view model in one of two modes. In the designer it fills sample data and
        /// stops; at run time it runs the sign-in flow. The design branch never calls
        /// RunSignInFlow, so designer previews never start a sign-in.
        /// </summary>
        public SignInWindowViewModel()
        {
            // IsInDesignMode comes from the MVVM Light base and is true only when a visual
            // designer creates the instance, not when the launcher runs.
            if (IsInDesignMode)
            {
                AccountTypes = new List<CommonData>
                {
                    new CommonData { Id = EmbeddedStrings.Lookup(14344), Name = EmbeddedStrings.Lookup(15514) },
                    new CommonData { Id = EmbeddedStrings.Lookup(14382), Name = EmbeddedStrings.Lookup(15523) },
                    new CommonData { Id = EmbeddedStrings.Lookup(14385), Name = EmbeddedStrings.Lookup(15530) },
                };
                // First() throws on an empty list. It is safe here only because the three items
                // above are always added just before, so keep at least one item if this list
                // changes.
                SelectedAccountType = AccountTypes.First();

                // The plus button shows for any nonzero constant, not just for 1.
                ShowPlusButton = ResourceReader.GetConstant(4940) != 0;
                LoginButtonText = EmbeddedStrings.Lookup(9633);
                ServiceRegion = ServiceRegions.NCS;
                // This early return keeps the design-time instance from reaching RunSignInFlow.
                return;
            }

            // At run time the account types, regions and selections are not set here. They stay
            // null until RunSignInFlow or later code fills them.
            RunSignInFlow();
        }
    }
}

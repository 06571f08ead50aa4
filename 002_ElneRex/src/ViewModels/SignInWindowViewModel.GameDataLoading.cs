/*
 * Prepares the sign-in view model in one async pass. LoadingGameData fetches the game groups and
 * picks the saved game, or a fallback, to set the context game and the continent list. It then
 * binds each command to its handler and fills the account-type choices. The launcher is fetched
 * last, and the account-creation commands and title depend on its result.
 */
using Fenberia.Data;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Settings;
using ElneRex.Utility;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Each await hands control back to the caller, so bindings read before this method
        /// finishes still see unset commands and lists.
        /// </summary>
        private async Task LoadingGameData()
        {
            // Each call adds the handler again, so calling this method twice makes
            // OnViewModelPropertyChanged run twice per change.
            PropertyChanged += OnViewModelPropertyChanged;

            var gameGroups = await Locator.GetGameGroupAsync(true);

            // Takes the first game in any group whose ID matches the saved selection; with no
            // match, game is null, the first game serves as context and the general continent list is used.
            var game = gameGroups
                        .SelectMany(g => g.Games)
                        .FirstOrDefault(g => g.GameId == AppSettings.LastSelectedGameId);

            if (game != null)
            {
                Locator.ContextGame = game;
                // Writes to the Launcher the view model already holds, before this method fetches
                // a new one further down.
                Launcher.CurrentGameId = game.GameId;
                PublishContinents = GetPublishContinentsForGame(game);
                password = game.GameName;
            }
            else
            {
                // With no games in any group, ContextGame becomes null.
                Locator.ContextGame = gameGroups.SelectMany(g => g.Games).FirstOrDefault();
                PublishContinents = BuildPublishContinentList();
            }

            ServiceRegion = LauncherService.Instance.ServiceRegion;
            MinimizeCommand = new RelayCommand(OnRefreshRequested);
            CloseCommand = new RelayCommand(OnSelectionCleared);
            LoginCommand = new RelayCommand<object>(loadFromSaveWithPassword, CanSelectItem);
            FacebookLoginCommand = new RelayCommand(ExecuteSnsLoginA, CanExecuteSNSLoginCommand);
            // The three SNS login commands share one CanExecute check, so they are enabled or
            // disabled together.
            GoogleLoginCommand = new RelayCommand(ExecuteSnsLoginB, CanExecuteSNSLoginCommand);
            AppleLoginCommand = new RelayCommand(ExecuteSnsLoginC, CanExecuteSNSLoginCommand);
            HideErrorMessageCommand = new RelayCommand(OnSignInRequested);
            PasswordChangedCommand = new RelayCommand<bool>(OnBusyChanged);

            var commonDataList = new List<CommonData>();
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text1 });
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text2 });
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text3 });
            AccountTypes = commonDataList;

            // AccountTypes always holds three entries here, so First picks the Text1 entry.
            // PublishContinents.First throws InvalidOperationException if the continent list is
            // empty.
            SelectedAccountType = AccountTypes.First();
            SelectedPublishContinent = PublishContinents.First();
            OpenSavedIdsCommand = new RelayCommand(InitializeAsync, CanNavigate);
            NavigateErrorUrlCommand = new RelayCommand(OnCloseRequested);
            // Takes the login result the Locator holds at this moment. If Locator.LoginResult is
            // later reassigned, Account keeps the old object.
            Account = Locator.LoginResult;

            // A null launcher returns early, leaving CreateAccountCommand, FindAccountCommand and
            // Title unset.
            Launcher = await LauncherService.Instance.GetLauncherAsync();
            if (Launcher == null)
            {
                return;
            }

            CreateAccountCommand = new RelayCommand(OnLauncherReady);
            FindAccountCommand = new RelayCommand(OnLauncherUpdated);
            Title = (string)LocalizationManager.Strings.Text4;
        }

        /// <summary>The sign-in the launcher's service layer holds (its last login result).</summary>
        public Fenberia.Data.Models.NPData.LoginResult Account { get; set; }
    }
}

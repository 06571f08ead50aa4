using Fenberia.Data;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Utility;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Loads the game list, builds the window commands, then fetches launcher details; the last
        /// few commands are created only if that fetch succeeds.
        /// </summary>
        private async Task LoadingGameData()
        {
            // Subscribed first so that the property assignments below already reach
            // OnViewModelPropertyChanged.
            PropertyChanged += OnViewModelPropertyChanged;

            var gameGroups = await DataService.Instance.LoadAvailableGames(true, GameFilters.Default);

            // Takes the first game in any group whose ID matches the saved selection; with no
            // match, game is null and the general continent list is used.
            var game = gameGroups
                        .SelectMany(g => g.Games)
                        .FirstOrDefault(g => g.ID == ConfigurationAccessor.GetValue(ConfigConst.SelectedGameID));

            if (game != null)
            {
                GameServicePath = game.ServicePath;
                Launcher.CurrentGameId = game.ID;
                PublishContinents = GetPublishContinentsForGame(game);
                password = game.Name;
            }
            else
            {
                PublishContinents = BuildPublishContinentList();
            }

            Hosts = ConfigurationAccessor.GetHosts();
            MinimizeCommand = new RelayCommand(MinimizeWindow);
            CloseCommand = new RelayCommand(CloseWindow);
            HostComboBoxChangedCommand = new RelayCommand<object>(HandleNavigatedAsync, CanSignIn);
            SNSLoginCommand = new RelayCommand(SignInWithPrimaryProvider, CanExecuteSNSLoginCommand);
            // All three provider commands share one can-execute check, so they are enabled and
            // disabled together.
            GoogleLoginCommand = new RelayCommand(SignInWithSecondaryProvider, CanExecuteSNSLoginCommand);
            LineLoginCommand = new RelayCommand(SignInWithTertiaryProvider, CanExecuteSNSLoginCommand);
            KeepSignedInCommand = new RelayCommand(EnableKeepSignedIn);
            OptionalConnectionCommand = new RelayCommand<bool>(SetKeepSignedIn);

            var commonDataList = new List<CommonData>();
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text1 });
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text2 });
            commonDataList.Add(new CommonData { Key = "", Value = (string)LocalizationManager.Strings.Text3 });
            CommonDataList = commonDataList;

            CommonData = CommonDataList.First();
            // First() throws if PublishContinents is empty, so both continent sources must return
            // at least one entry.
            Continent = PublishContinents.First();
            NavigateCommand = new RelayCommand(InitializeAsync, IsSignedIn);
            SignInCommand = new RelayCommand(TryStartSignIn);
            Account = DataService.Instance.Account;

            // A null launcher returns early, leaving SubmitCommand, LoadGameGroupsCommand and
            // WindowTitle unset.
            Launcher = await DataService.Instance.GetLauncherAsync();
            if (Launcher == null)
            {
                return;
            }

            SubmitCommand = new RelayCommand(SubmitCredentials);
            LoadGameGroupsCommand = new RelayCommand(LoadGameGroups);
            WindowTitle = (string)LocalizationManager.Strings.Text4;
        }
    }
}

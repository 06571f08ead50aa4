/*
 * Lets the user point at a folder that already holds a game install, checks it against the first
 * game known to GameInfoManager, and records the install path on that game. OnFindGame opens a
 * folder browser seeded with AppSettings.InstallPath, takes the first game group's Game as
 * FoundGame, and asks IsValidGameFolder whether the picked folder holds that game's subfolder. On
 * success it sets IsGameFound and FindGamePath to the picked folder plus the game name. OnConfirm
 * then copies FindGamePath into FoundGame.InstallPath and sends a messenger notice, while OnCancel
 * sends a different notice.
 */
using Fenberia.Controls;
using Fenberia.Data;
using ElneRex.Helpers;
using ElneRex.Settings;
using Core;
using GameInfoService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// View model for pointing at an existing install: the chosen folder is expected to hold the
    /// game's folder, which becomes the stored install path.
    /// </summary>
    public class InstalledGameDetectionWindowViewModel : WindowViewModelBase
    {
        public InstalledGameDetectionWindowViewModel()
        {
            // Commands are built only at run time, so in the designer all three command properties
            // stay null.
            if (false == IsInDesignMode)
            {
                InitCommands();
            }
        }

        #region Private Fields
        private static string SoftwareWelveLio = @"SOFTWARE\WelveLio";

        /// <summary>
        /// Yields an empty string while no game is found; Path.Combine skips empty segments, so the
        /// checks below then fall back to the picked folder itself.
        /// </summary>
        private string DefaultInstallFolderName => FoundGame?.GameName ?? string.Empty;
        #endregion

        #region Public Properties
        private bool _IsGameFound;
        public bool IsGameFound
        {
            get { return _IsGameFound; }
            set { Set(() => IsGameFound, ref _IsGameFound, value); }
        }
        public ICommand CancelCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand FindGameCommand { get; set; }
        private Game _Game;
        public Game FoundGame
        {
            get { return _Game; }
            set
            {
                Set(() => FoundGame, ref this._Game, value);
            }
        }
        private string _FindGamePath;
        public string FindGamePath
        {
            get { return _FindGamePath; }
            set { Set(() => FindGamePath, ref _FindGamePath, value); }
        }
        #endregion

        #region Private Methods
        private void InitCommands()
        {               
            ConfirmCommand = new RelayCommand(OnConfirm);


            FindGameCommand = new RelayCommand(OnFindGame);
            CancelCommand = new RelayCommand(OnCancel);
        }

        private string GetNonSteamPath()
        {            
            var nonSteamPath = AppSettings.InstallPath;
            return nonSteamPath;
        }

        private async void OnFindGame()
        {
            FolderBrowserDialog previousInstallFolder = new FolderBrowserDialog();
            // The dialog opens at the stored install path, so a user re-detecting starts where the
            // last install was.
            previousInstallFolder.SelectedPath = GetNonSteamPath();

            if (previousInstallFolder.ShowDialog() == DialogResult.OK)
            {
                var selectedPath = previousInstallFolder.SelectedPath;                 

                {
                    // Only the first game group is considered. A null or empty group list leaves
                    // FoundGame null and the method ends with no popup.
                    var foundGame = GameInfoManager.Instance.GameGroups?.FirstOrDefault();
                    FoundGame = foundGame == null ? null : foundGame.Game;
                    if (FoundGame != null)
                    {                           
                           if (IsValidGameFolder(selectedPath, FoundGame))
                            {
                            IsGameFound = true; 
                            // The stored path is the game's subfolder, not the folder the
                            // user picked, matching what IsValidGameFolder checked.
                            FindGamePath = System.IO.Path.Combine(selectedPath, DefaultInstallFolderName);
                        }
                        else
                        {
                            // Answering Yes closes the window and returns focus to the main view.
                            // Any other answer keeps the window open, and IsGameFound and
                            // FindGamePath keep their earlier values.
                            var result = await PopupHelper.ShowConfirm((string)LocalizationManager.Strings.find_game_could_not_locate_game, "", "", "");
                            if (result == ConfirmWindowResult.Yes)
                            {
                                ExecuteCancelCommand();
                                Messenger.Default.Send(Constants.MainViewFocus);
                                return;
                            }
                        }
                    }
                }
            } // if user click cancel
        }

        /// <summary>
        /// A folder passes when "&lt;d&gt;\&lt;game folder&gt;\&lt;executable's folder&gt;" exists and, for Interlink
        /// games, its package_manifest.json names the same game.
        /// </summary>
        private bool IsValidGameFolder(string d, Game validGame)
        {

            // A missing folder or game can never match.
            if (string.IsNullOrEmpty(d)
                || validGame == null)
            {
                return false;
            }

            // Example: with d = "D:\Games", game name "Foo" and ExeFileName "bin\foo.exe", this
            // tests "D:\Games\Foo\bin". An ExeFileName with no folder part tests just
            // "D:\Games\Foo".
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(d, DefaultInstallFolderName, Path.GetDirectoryName(validGame.ExeFileName) ?? string.Empty)))
            {
                return false;
            }

            // Interlink games must also carry a manifest in the game folder whose name matches
            // exactly.
            if (validGame.GameType == (int)GameType.Interlink)
            {
                var manifestPath = System.IO.Path.Combine(d, DefaultInstallFolderName, "package_manifest.json");
                if (!System.IO.File.Exists(manifestPath))
                {
                    return false;
                }

                // Any read or parse failure counts as invalid. This includes a manifest that
                // deserializes to null, whose Name access throws here.
                try
                {
                    var manifest = JsonConvert.DeserializeObject<PackageManifest>(File.ReadAllText(manifestPath, Encoding.UTF8));
                    // Ordinal, case-sensitive comparison against the game's name.
                    if (manifest.Name != validGame.GameName)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        private async void OnConfirm()
        {
            // Without a detected game there is nothing to store the path on.
            if (FoundGame == null)
            {
                return;
            }

            // Example: FindGamePath "D:\Games\Foo" with ExeFileName "bin\foo.exe" requires
            // "D:\Games\Foo\bin\foo.exe". After the alert, execution continues to the assignment
            // below.
            if (string.IsNullOrEmpty(FindGamePath) || !File.Exists(Path.Combine(FindGamePath, FoundGame.ExeFileName ?? string.Empty)))
            {
                await PopupHelper.ShowAlert((string)LocalizationManager.Strings.find_game_invalid_game_files);
            }

            FoundGame.InstallPath = FindGamePath;

            // Notifies the launcher only after the path is set, so listeners see the new
            // path.
            MessengerInstance.Send(EmbeddedStrings.ReadString(10444));
        }

        private void OnCancel()
        {
            // Cancelling only sends a notice and changes no state on this view model or the game.
            MessengerInstance.Send(EmbeddedStrings.ReadString(10285));
        }
        #endregion
    }
}

/*
 * Supplies the main window's bindable state and commands. Most properties wrap a private field
 * through Set, so each change is announced under the property's own name. RegisterSubscriptions
 * must run before any command is used: it creates every command object, wires each to a handler
 * method of the class, hooks the view model's own PropertyChanged and builds the game activity
 * subscriber. A menu click runs through HandleMenuItemInvoked, which records the selection,
 * refreshes the menu and background and then starts loading the item's content.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Fenberia.Data;
using Fenberia.Controls.Infrastructure;
using ElneRex.Helpers;
using ElneRex.Models.MPlayer;
using GameActivitySubscriber = ElneRex.Services.GameActivity.GameActivitySubscriber;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        public bool IsSelectedGameInstalled
        {
            // Reads and writes the isBusy field, so any other code that assigns isBusy changes
            // this value too, without a notification under this name.
            get => isBusy;
            set => Set(() => IsSelectedGameInstalled, ref isBusy, value);
        }

        public bool ShowErrorText
        {
            // Shares the isNavigating field, so its value moves with whatever else writes that
            // field.
            get => isNavigating;
            set => Set(() => ShowErrorText, ref isNavigating, value);
        }

        public System.Windows.WindowState MainWindowState
        {
            get => windowState;
            set => Set(() => MainWindowState, ref windowState, value);
        }

        public Thickness BrowserMargin
        {
            get => browserMargin;
            set => Set(() => BrowserMargin, ref browserMargin, value);
        }

        public string BrowserLoadErrorTooltipText
        {
            get => browserLoadErrorTooltipText;
            set => Set(() => BrowserLoadErrorTooltipText, ref browserLoadErrorTooltipText, value);
        }

        public bool ShowErrorRefreshButton
        {
            // Shares the isSubPageOpen field, so its value moves with whatever else writes that
            // field.
            get => isSubPageOpen;
            set => Set(() => ShowErrorRefreshButton, ref isSubPageOpen, value);
        }

        public bool IsOpenAuthDashboard
        {
            get => isOpenAuthDashboard;
            set => Set(() => IsOpenAuthDashboard, ref isOpenAuthDashboard, value);
        }

        /// <summary>
        /// Computed on every read and never announced through PropertyChanged. Any null link in the
        /// settings chain, or an empty service list, gives false.
        /// </summary>
        public bool HasSecondaryAuthService => Properties.Settings.Default.Launcher?.SecondaryAuthentication?.Services?.Any() == true;

        public ICommand OpenMPlayerCommand
        {
            get => openMPlayerCommand;
            set => openMPlayerCommand = value;
        }

        public ICommand LogoutCommand
        {
            get => logoutCommand;
            set => logoutCommand = value;
        }

        public ICommand TooltipClickedCommand
        {
            get => tooltipClickedCommand;
            set => tooltipClickedCommand = value;
        }

        public ICommand RefreshCommand { get; private set; }

        public ICommand InitializeCommand { get; private set; }

        public ICommand RestoreWindowStateCommand { get; private set; }

        public ICommand ToggleWindowStateCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand SelectFirstMenuItemCommand { get; private set; }

        public ICommand GameSelectionChangedCommand { get; private set; }

        public ICommand BuffToonCommand { get; private set; }

        public ICommand RefreshRequestedCommand { get; private set; }

        public ICommand GameGroupChangedCommand { get; private set; }

        /// <summary>
        /// Reports why the selected game cannot start, checked in order: an uninstalled game gives
        /// NotInstalledGame before the updater state is looked at. Only the file-checking and
        /// updating states give GameStatusUpdate; any other updater state, or none, gives Success.
        /// </summary>
        private StartGameResponseCodes ResolveStartGameResponse(Game selectedGame)
        {
            if (selectedGame.IsInstalled == false)
            {
                return StartGameResponseCodes.NotInstalledGame;
            }

            // The updater status comes from SelectedGameGroup, not from the game passed in. A null
            // group or updater leaves the status null, so neither check matches.
            var updaterStatus = SelectedGameGroup?.Game.Updater?.Status;

            if (updaterStatus == UpdaterStatus.FileChecking || updaterStatus == UpdaterStatus.Updating)
            {
                return StartGameResponseCodes.GameStatusUpdate;
            }

            return StartGameResponseCodes.Success;
        }

        private void OnWatchedPropertyChanged(object _, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            // Only a change named "Game" rebuilds the view state; the sender and every other
            // property name are ignored.
            if (propertyName == "Game") InitializeViewState();
        }

        private void UpdateBackgroundImage()
        {
            // Each early return leaves MainBackgroundImage as it was.
            if (SelectedGameGroup == null || SelectedGameMenuItem == null) return;

            var gameGroup = SelectedGameGroup.Game;
            if (gameGroup == null) return;

            var firstMenuItem = gameGroup.MenuItems.FirstOrDefault();
            if (firstMenuItem == null) return;

            // Example: if a group's menu items are A, B and C, selecting A gives the primary image
            // and B or C the secondary one.
            var backgroundName = SelectedGameMenuItem == firstMenuItem ? PrimaryBackgroundImageName : SecondaryBackgroundImageName;

            MainBackgroundImage = ThemeManager.Current.GetBackgroundImagePath(backgroundName, gameGroup.Key);
        }

        private void RegisterSubscriptions()
        {
            // The view model listens to its own property changes from this point on.
            PropertyChanged += OnViewModelPropertyChanged;

            RefreshCommand = new RelayCommand(RefreshSelectedGameAsync);
            InitializeCommand = new RelayCommand(InitializeWebBrowser);
            RestoreWindowStateCommand = new RelayCommand(SetWindowStateFromSettings);
            ToggleWindowStateCommand = new RelayCommand(ToggleWindowState);
            SaveCommand = new RelayCommand<bool>(SaveAsync);
            // False is always passed, so every close through this command runs CheckAndCloseAsync
            // with that argument.
            CloseCommand = new RelayCommand(() => CheckAndCloseAsync(false));
            ShowSettingCommand = new RelayCommand(() => PopupHelper.OpenDialogOnMainAsync(typeof(ElneRex.Dialogs.SettingWindow)));
            MenuItemClickedCommand = new RelayCommand<object>(HandleMenuItemInvoked);
            SelectFirstMenuItemCommand = new RelayCommand(SelectFirstMenuItem);
            RefreshWebCommand = new RelayCommand(RefreshBrowser);
            // Back and forward pass CanGoBack and CanGoForward, so each button is enabled only
            // when its check returns true; WPF's command manager asks again as the user acts.
            GoBackCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(GoBack, CanGoBack);
            GoForwardCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(GoForward, CanGoForward);
            GameSelectionChangedCommand = new RelayCommand(RefreshGameSelectionState);
            BuffToonCommand = new RelayCommand(RefreshBuffToonState);
            // These two commands run asynchronous handlers, unlike the plain RelayCommands above.
            RefreshRequestedCommand = new AsyncRelayCommand(OnRefreshRequested);
            GameGroupChangedCommand = new AsyncRelayCommand<GameGroup>(SelectGameGroup);

            // The subscriber is created here but not started in this method.
            gameActivitySubscriber = new GameActivitySubscriber(
                new ElneRex.Services.GameActivity.GameAcitivityConfiguration());
        }

        public void HideAllSubViews()
        {
            // Clears the auth dashboard and profile view flags; each setter raises its own change
            // notification.
            IsOpenAuthDashboard = false;
            IsOpenProfileView = false;
        }

        /// <summary>A clicked menu item becomes the selected one and its page is loaded.</summary>
        private void HandleMenuItemInvoked(object parameter)
        {
            if (!(parameter is MenuItem menuItem))
            {
                // A null parameter or anything other than a MenuItem does nothing.
                return;
            }

            // Set before UpdateBackgroundImage runs, because that method compares
            // SelectedGameMenuItem with the group's first item.
            SelectedGameMenuItem = menuItem;
            UpdateMenuState();
            UpdateBackgroundImage();
            // The returned task is discarded, so the handler returns without waiting for the
            // content to load.
            _ = new ContentLoaderState { Owner = this, MenuItem = menuItem }.LoadContent();
        }
    }
}

/*
 * Keeps the main window's view state in step with the launcher. It detaches event and messenger
 * subscriptions on unload. It builds and swaps the embedded browser inside a hosting Border, and
 * hides and restores web content around a dialog through the nullable dialogResult field. It
 * toggles the window state and turns game-count and BuffToon checks into bindable flags and menu
 * check marks. BackupAndHideWebContent is meant to come before RestoreShowWebContent, and
 * InitializeWebBrowser only shows the browser once WebBrowserContentControl is set.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using CefSharp;
using Fenberia.Data;
using Fenberia.Data.Models;
using ElneRex.Controls;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        #region Properties
        /// <summary>
        /// Written by RefreshBuffToonState, which copies the install check, and by
        /// UpdateAllowBuffToon, which forces it on.
        /// </summary>
        public bool AllowBuffToon
        {
            get { return allowBuffToon; }
            set { Set(() => this.AllowBuffToon, ref allowBuffToon, value); }
        }

        /// <summary>
        /// Holds the last result of IsGameSelectable copied by RefreshGameSelectionState.
        /// </summary>
        public bool CanSelectGame
        {
            get { return canSelectGame; }
            set { Set(() => this.CanSelectGame, ref canSelectGame, value); }
        }

        /// <summary>
        /// Command to Refresh the embedded browser.
        /// </summary>
        public ICommand RefreshWebCommand
        {
            get { return exitCommand; }
            set { exitCommand = value; }
        }

        /// <summary>
        /// Command to Go Back in history in the embedded browser.
        /// </summary>
        public ICommand GoBackCommand
        {
            get { return backCommand; }
            set { backCommand = value; }
        }

        /// <summary>
        /// Command to Go Forward in history in the embedded browser.
        /// </summary>
        public ICommand GoForwardCommand
        {
            get { return goForwardCommand; }
            set { goForwardCommand = value; }
        }

        /// <summary>
        /// Control which has the contents that hold embedded browser.
        /// </summary>
        public Border WebBrowserContentControl
        {
            get { return contentBorder; }
            set { contentBorder = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each game's Updater error handler is detached so errors raised after unload no longer
        /// reach this view model.
        /// </summary>
        protected override void OnUnloaded()
        {
            this.MessengerInstance.Unregister<string>(this);
            this.MessengerInstance.Unregister<CommonData>(this, this.HandleCommonData);
            foreach (GameGroup gameGroup in this.GameGroups)
            {
                foreach (Game game in gameGroup.Games)
                {
                    game.Updater.ErrorDataEvent -= this.OnErrorReported;
                }
            }

            // Browser handlers are detached only when a browser exists; nothing after this check
            // runs otherwise.
            if (this.WebBrowser == null)
            {
                return;
            }

            this.WebBrowser.LoadError -= this.OnLoadErrorAsync;
            // The frame-load handler is removed only when the load handler is a MainLoadHandler,
            // the one type exposing that event.
            if (this.WebBrowser.LoadHandler is ElneRex.CefHandlers.MainLoadHandler mainLoadHandler) mainLoadHandler.FrameLoadEnded -= this.OnFrameLoadEnd;
            this.WebBrowser.LoadingStateChanged -= this.OnLoadingStateChanged;
        }

        public void BackupAndHideWebContent()
        {
            // A second call before restoring stores false, since visibility was already hidden.
            dialogResult = this.ShowWebContent;
            this.ShowWebContent = false;
        }

        public void RestoreShowWebContent()
        {
            // With nothing saved, or after an earlier restore cleared the field, visibility is
            // left as it is.
            if (!dialogResult.HasValue)
            {
                return;
            }

            this.ShowWebContent = dialogResult.GetValueOrDefault();
            dialogResult = null;
        }

        public void InitializeWebBrowser()
        {
            // The WinForms browser control is wrapped in a WindowsFormsHost so it can sit inside
            // the WPF Border.
            var displayFrame = new NavigationWebBrowser();

            // Create WindowHost
            WindowsFormsHost host = new WindowsFormsHost();

            // Set the children of the host to be the NavigationWebBrowser.
            host.Child = displayFrame;

            if (this.WebBrowser != null)
            {
                this.WebBrowser = null;
            }

            this.WebBrowser = displayFrame;
            // An empty property name tells bindings that every property changed, so WebBrowser and
            // its dependents are re-read.
            RaisePropertyChanged(string.Empty);
            if (this.WebBrowserContentControl != null)
            {
                // The old host is detached before the new one is attached; if the Border is not
                // set yet, the browser is created but not shown.
                this.WebBrowserContentControl.Child = null;
                this.WebBrowserContentControl.Child = host;
            }
        }

        private void DisposeWebBrowser()
        {
            if (this.WebBrowser == null)
            {
                return;
            }
            // The reference is kept after disposal.
            this.WebBrowser.Dispose();
        }

        private void SetWindowStateFromSettings()
        {
            this.MainWindowState = WindowState.Normal;
        }

        private void ToggleWindowState()
        {
            // Normal or Minimized becomes Maximized; only Maximized returns to Normal.
            this.MainWindowState = this.MainWindowState != WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        private void SelectFirstMenuItem()
        {
            // Without a selected game or any menu items, SelectedGameMenuItem keeps its current
            // value.
            if (this.SelectedGame == null || this.GameMenuItems == null || this.GameMenuItems.Count == 0)
            {
                return;
            }

            this.SelectedGameMenuItem = this.GameMenuItems.FirstOrDefault();
        }

        private void RefreshGameSelectionState()
        {
            // Example: groups holding 1 and 1 games sum to 2, so selection stays enabled. A single
            // game gives 1, and null GameGroups gives null, which compares false.
            if (!this.IsGameSelectable)
            {
                this.UpdateMenuState();
            }

            this.CanSelectGame = this.IsGameSelectable;
        }

        /// <summary>
        /// IsBuffToonAvailable is read twice here, and each read creates a new BuffToon and checks
        /// the installation again.
        /// </summary>
        private void RefreshBuffToonState()
        {
            if (!this.IsBuffToonAvailable)
            {
                this.UpdateMenuState();
            }

            this.AllowBuffToon = this.IsBuffToonAvailable;
        }

        private bool IsWindowMaximized()
        {
            return this.CanUpdate();
        }

        private void UpdateAllowBuffToon()
        {
            this.AllowBuffToon = true;
        }

        /// <summary>
        /// Null when no game group is selected.
        /// </summary>
        public Game SelectedGame => this.SelectedGameGroup?.SelectedGame;

        /// <summary>Another game can be chosen while the launcher has more than one game.</summary>
        private bool IsGameSelectable => this.GameGroups?.Sum(g => g.Games.Count) > 1;

        /// <summary>The third-party webtoon program is installed.</summary>
        private bool IsBuffToonAvailable => new ThirdPartyService.BuffToon().IsInstalledAsync().Result;

        /// <summary>Marks the selected menu item as the checked one.</summary>
        private void UpdateMenuState()
        {
            if (this.GameMenuItems == null)
            {
                return;
            }

            // Every item's IsChecked is overwritten, so only items equal to SelectedGameMenuItem
            // stay checked.
            foreach (Fenberia.Data.MenuItem item in this.GameMenuItems)
            {
                item.IsChecked = item == this.SelectedGameMenuItem;
            }
        }
        #endregion
    }
}

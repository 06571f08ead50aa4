/*
 * Loads and starts the selected game, drives the main window's browser history, and runs a
 * sequence that stops the agent and then waits for a login session. SaveAsync wraps LoadAsync in
 * the shared LoadingDelay count, so the loading animation starts only when that count goes from
 * zero to one. LoadAsync checks install and update state, runs a needed update as a game work,
 * checks member auth and minimum versions, and then starts the game or shows a failure popup.
 * CloseAsync sends a close message, ends the agent, polls for a session id, starts the ticket
 * timer and may call SaveAsync without awaiting it.
 */
using CefSharp;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ElneRex.Controls;
using ElneRex.Extensions;
using ElneRex.Messaging;
using ElneRex.Models;
using ElneRex.MPlayerAgent;
using ElneRex.Utility;
using AldeNo;
using NP.Sdk.License;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Looks for the open window named "MainWindow" and reads its client area through
        /// WpfUtils.ClientPosition; the offset is only meaningful when this returns true.
        /// </summary>
        private bool TryGetWindowOffset(int x, int y, out Offset outsideOffset)
        {
            // A fresh Offset is assigned before either early return, so a caller that ignores the
            // result still gets a defined value rather than stale data.
            outsideOffset = new Offset();
            var mainWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(obj => obj.Name == "MainWindow");
            if (mainWindow == null)
            {
                return false;
            }

            if (!WpfUtils.ClientPosition(mainWindow, out var clientControl, out var clientRect))
            {
                return false;
            }

            // The horizontal offset is the right edge of the client control: with a client left of
            // 200 and a width of 1000 it is 1200.
            outsideOffset.HorizontalOffset = clientRect.Left + clientControl.ActualWidth;
            // With a window height of 1080, y = 100 and x = 20 this gives 960; LoadAsync passes 0,
            // 0, so the vertical offset is then the full window height.
            outsideOffset.VerticalOffset = (mainWindow.ActualHeight - y) - x;
            return true;
        }

        private bool CanGoBack()
        {
            // A missing browser reports false, so navigation stays unavailable until WebBrowser is
            // set.
            return WebBrowser == null ? false : WebBrowser.CanGoBack;
        }

        private bool CanGoForward()
        {
            return WebBrowser == null ? false : WebBrowser.CanGoForward;
        }

        /// <summary>
        /// Does nothing when there is no browser or no forward history, so a call is never
        /// forwarded to a browser that cannot act on it.
        /// </summary>
        private void GoForward()
        {
            if (WebBrowser == null)
            {
                return;
            }

            if (WebBrowser.CanGoForward)
            {
                WebBrowser.GoForward();
            }
        }

        private void GoBack()
        {
            if (WebBrowser == null)
            {
                return;
            }

            if (WebBrowser.CanGoBack)
            {
                WebBrowser.GoBack();
            }
        }

        private void RefreshBrowser()
        {
            // The property is read once into a local, so the null check and the call use the same
            // instance.
            NavigationWebBrowser browser = WebBrowser;
            if (browser == null)
            {
                return;
            }

            browser.RefreshBrowser();
        }

        private double windowSizeHeight;
        public double WindowSizeHeight
        {
            get => windowSizeHeight;
            // MvvmLight's Set stores the value and raises PropertyChanged only when the new value
            // differs from the old one.
            set => Set(() => WindowSizeHeight, ref windowSizeHeight, value);
        }

        private double windowSizeWidth;
        public double WindowSizeWidth
        {
            get => windowSizeWidth;
            set => Set(() => WindowSizeWidth, ref windowSizeWidth, value);
        }

        /// <summary>
        /// Shared by SaveAsync and CloseAsync, so the two flows count against the same number of
        /// loads in progress.
        /// </summary>
        private readonly LoadingDelay loadingDelay = new LoadingDelay();

        /// <summary>Where the page shows after a game update; kept when the window is not found.</summary>
        private Offset postGameUpdateOffset;

        /// <summary>The last answer to the page when a game could not start.</summary>
        private string response;

        public string LauncherPath { get; set; }

        public string CurrentApplicationLauncherVersion { get; set; }

        /// <summary>The secure site links to outdated games start with.</summary>
        public string SSLTopDomain { get; set; } = string.Empty;

        /// <summary>
        /// Backing field for npTicketTimer; it stays null until the property is first read.
        /// </summary>
        private DispatcherTimer ticketTimer;

        /// <summary>Once started, checks the sign-in (device authentication) again every ten minutes.</summary>
        private DispatcherTimer npTicketTimer
        {
            get
            {
                // The timer is created lazily and the Tick handler is attached only here, so
                // repeated reads never add a second handler.
                if (ticketTimer == null)
                {
                    ticketTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(10) };
                    ticketTimer.Tick += async (sender, e) => await RefreshAsync();
                }

                return ticketTimer;
            }
        }

        /// <summary>Ends the link to the local agent, the product component the launcher started.</summary>
        private Task ShutdownAsync()
        {
            // Task.Run moves ExitAgent onto a thread-pool thread, so CloseAsync can await it
            // without blocking the dispatcher.
            return Task.Run(() => MPlayerAgentManager.Instance.ExitAgent());
        }

        /// <summary>A failed load offers the retry (refresh) button.</summary>
        private void RetryCctv()
        {
            // Used by LoadAsync when an update check throws or the install path is empty.
            ShowErrorRefreshButton = true;
        }

        /// <summary>
        /// Counts the loads in progress: Start is false for the first one (when the loading
        /// animation starts), End closes one.
        /// </summary>
        private sealed class LoadingDelay
        {
            /// <summary>
            /// Changed only through Interlocked, so concurrent Start and End calls never lose an
            /// update.
            /// </summary>
            private int count;

            internal bool Start(int delay)
            {
                // From zero the count becomes 1 and this returns false, so the caller starts the
                // animation; a second Start makes it 2 and returns true, so the animation is not
                // started again.
                return System.Threading.Interlocked.Increment(ref count) > 1;
            }

            internal void End()
            {
                // An End without a matching Start would leave the count at -1; it is reset to 0 so
                // the next Start still returns false and starts the animation.
                if (System.Threading.Interlocked.Decrement(ref count) < 0)
                {
                    System.Threading.Interlocked.Exchange(ref count, 0);
                }
            }
        }

        private async void InitializeAsync2()
        {
            // Fixes the window size properties at 1920 by 1080.
            WindowSizeHeight = 1080.0;
            WindowSizeWidth = 1920.0;
        }

        /// <summary>
        /// Returns void, so a caller such as CloseAsync continues at once while the load runs.
        /// </summary>
        private async void SaveAsync(bool isUseNcStarter = false)
        {
            if (!this.loadingDelay.Start(0))
            {
                Reflection.ReflectionUtils.DoCallMethodSafe(this, "StartLoadingAnimation", false, true);
            }

            // The load body's exceptions are caught inside LoadAsync, which lets the following
            // steps and End run after a failed load as well.
            await this.LoadAsync(isUseNcStarter);
            Reflection.ReflectionUtils.DoCallMethodSafe(this, "InternalWindow_Deactivated", null, null);
            this.loadingDelay.End();
        }

        private async Task LoadAsync(bool isUseNcStarter = false)
        {
            try
            {
                string empty = string.Empty;
                // A missing selected game or updater gives the same failure popup, because the
                // null-conditional turns a null SelectedGame into a null Updater.
                if (SelectedGame?.Updater == null)
                {
                    Logger.Instance.Error("The selected game has no updater.");
                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowPopupMessageOnlyOkButton", LocalizationManager.Strings.GameUpdateFailCaption, LocalizationManager.Strings.GameUpdateFailContent, null);
                }
                else
                {
                    Offset offset;
                    // Passing 0, 0 makes the stored vertical offset equal the window height.
                    if (this.TryGetWindowOffset(0, 0, out offset))
                    {
                        postGameUpdateOffset = offset;
                    }

                    // Stays true unless the minimum-version check below sets it to false.
                    bool usable = true;
                    Fenberia.Data.Game game = SelectedGame;
                    Logger.Instance.Info("Retrieved game: " + game.GameId);
                    // A game that is not installed skips everything below and goes to the error
                    // branch at the end of this method.
                    if (game.Updater.CheckInstalled())
                    {
                        LauncherPath = game.InstallPath;
                        Logger.Instance.Info("Using existing game path: " + LauncherPath);
                        bool skipDownload = true;
                        // A game its updater finds out of date goes through the update path, even
                        // when it is installed.
                        if (await game.Updater.CheckUpdateAsync() != Fenberia.Data.GameUpdateStatus.Latest)
                        {
                            skipDownload = false;
                        }

                        // The game starts straight away only when it is installed and up to date.
                        // Every other case goes on to the update.
                        if (skipDownload)
                        {
                            OnStartGame(SelectedGame);
                        }
                        else
                        {
                            // The install folder is read again; that value, not the one set above,
                            // decides the empty-path branch below.
                            LauncherPath = game.InstallPath;
                            Logger.Instance.Info("LauncherPath before the update: " + LauncherPath);
                            bool hasUpdates = false;
                            // Holds the update work only while it is pending; each exit from this
                            // branch sets it back to null.
                            Fenberia.Data.Models.Games.GameWork cysaNo = null;
                            {
                                try
                                {
                                    // The update state is asked for a second time; a result of
                                    // Latest here skips the game work and goes straight to the
                                    // path and auth checks.
                                    hasUpdates = await game.Updater.CheckUpdateAsync() != Fenberia.Data.GameUpdateStatus.Latest;
                                    Logger.Instance.Info("hasUpdates: " + hasUpdates);
                                    if (hasUpdates)
                                    {
                                        // The update runs as a game work; the load waits until its step completes or stops.
                                        cysaNo = new Fenberia.Data.Models.Games.GameWork { Name = game.GameName, Type = Fenberia.Data.Models.Games.GameWorkType.Update, InstalledGame = game, GameProductId = game.GameId, Updater = game.Updater };
                                        cysaNo.Statuses.Add(Fenberia.Data.UpdaterStatus.Update);
                                        var ended = new TaskCompletionSource<bool>();
                                        // Complete resolves the task as true; ErrorOccurred,
                                        // Interrupted and Paused resolve it as false. TrySetResult
                                        // keeps the first of these results and ignores later
                                        // status changes.
                                        cysaNo.StatusChanged += (s, e) => { if (e.SubStatus == Fenberia.Data.UpdaterSubStatus.Complete || e.SubStatus == Fenberia.Data.UpdaterSubStatus.ErrorOccurred || e.SubStatus == Fenberia.Data.UpdaterSubStatus.Interrupted || e.SubStatus == Fenberia.Data.UpdaterSubStatus.Paused) ended.TrySetResult(e.SubStatus == Fenberia.Data.UpdaterSubStatus.Complete); };
                                        // The handler is attached before the work is queued, so a
                                        // status change raised right after queuing still reaches
                                        // it.
                                        Helpers.GameWorkManager.Instance.AddGameWork(cysaNo, false, true);
                                        Reflection.ReflectionUtils.DoCallMethodSafe(this, "InternalWindow_Deactivated", null, null);
                                        // If the update does not complete, the method stops before
                                        // any start or version check.
                                        if (!await ended.Task)
                                        {
                                            Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                                            cysaNo = null;
                                            game = null;
                                            return;
                                        }
                                    }
                                }
                                catch (Exception error)
                                {
                                    // An exception from the update check or the update work is
                                    // logged and ends the load here, with the refresh button shown
                                    // through RetryCctv.
                                    Logger.Instance.Error(error.Message);
                                    Logger.Instance.Debug(error.StackTrace);
                                    Logger.Instance.Debug(error.Source);
                                    RetryCctv();
                                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                                    cysaNo = null;
                                    game = null;
                                    return;
                                }
                            }

                            // An empty path stops here.
                            if (string.IsNullOrEmpty(LauncherPath))
                            {
                                Logger.Instance.Error("LauncherPath is null or empty");
                                {
                                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                                    RetryCctv();
                                }
                                cysaNo = null;
                                game = null;
                            }
                            else
                            if (game.Updater.CheckInstalled())
                            {
                                Logger.Instance.Info("LauncherPath is valid - CheckInstalled(): true");
                                // A failed auth check throws, so the outer catch shows the
                                // update-failure popup on the dispatcher.
                                bool authResult = await Authorization.CheckMemberAuth();
                                if (!authResult)
                                {
                                    throw new System.Exception("Failed to check member auth.");
                                }

                                // The version check runs only when both server values are above
                                // zero; otherwise usable stays true.
                                if (Authorization.MinVersionAppver > 0.0 && Authorization.MinVersionGameVersion > 0.0)
                                {
                                    // The game counts as usable if the server's minimum is not above
                                    // the game's own minimum, or if the game accepts the server
                                    // minimum through IsValidMinVersion.
                                    usable = (Authorization.MinGameVersion <= game.MinGameVersion) || game.IsValidMinVersion(Authorization.MinGameVersion);
                                }

                                if (!usable)
                                {
                                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                                    // The link is SSLTopDomain followed by the game's link.
                                    empty = SSLTopDomain;
                                    // If SSLTopDomain is "A" and the game link is "B", the link
                                    // sent is "AB", because nothing is put between them.
                                    empty += game.Link;

                                    response = string.Concat(new string[]
                                    {
                                        "res=upp&link=",
                                        empty,
                                        "&game_name=",
                                        game.GameName
                                    });
                                    // The popup is queued through DispatcherHelper.RunAsync, so it
                                    // is shown from the dispatcher thread even if this code
                                    // resumed elsewhere after the awaits.
                                    DispatcherHelper.RunAsync(delegate()
                                    {
                                        Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowPopupMessageOnlyOkButton", LocalizationManager.Strings.GameUpdateFailCaption, LocalizationManager.Strings.CannotStartGameContent, null);
                                    });
                                    cysaNo = null;
                                    game = null;
                                    return;
                                }

                                Logger.Instance.Info("About to call StartGame(isUseNcStarter)");
                                // The game started here is SelectedGame as read now, after the
                                // awaits above, and not the local game variable.
                                OnStartGame(SelectedGame);
                                cysaNo = null;
                                game = null;
                                return;
                            }
                            else
                            {
                                Logger.Instance.Error("LauncherPath is invalid - CheckInstalled() returned false");
                                Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                                Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowPopupMessageOnlyOkButton", LocalizationManager.Strings.GameUpdateFailCaption, LocalizationManager.Strings.GameUpdateFailContent, null);
                                cysaNo = null;
                                game = null;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Logs the game id so the failing game can be told apart from others in
                        // the log.
                        Logger.Instance.Error(string.Format("The main game folder is null or invalid. Game : {0}", game.GameId));
                        Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                        Logger.Instance.Error("LauncherPath is invalid - CheckInstalled() returned false");
                        Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                        Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowPopupMessageOnlyOkButton", LocalizationManager.Strings.GameUpdateFailCaption, LocalizationManager.Strings.GameUpdateFailContent, null);
                        game = null;
                        empty = null;
                    }
                }
            }
            catch (Exception error2)
            {
                Logger.Instance.Error(error2.Message.ToString());
                // The popup and animation in this catch are queued on the dispatcher, because the
                // exception may surface on a thread other than the UI thread.
                DispatcherHelper.RunAsync(delegate()
                {
                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowFlightStopGlowAnimation", false, true);
                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowPopupMessageOnlyOkButton", LocalizationManager.Strings.GameUpdateFailCaption, LocalizationManager.Strings.GameUpdateFailContent, null);
                });
            }
        }

        private async Task CloseAsync()
        {
            try
            {
                if (Messenger.Default != null)
                {
                    // The token "MainWindowTokenKey" limits delivery to recipients registered with
                    // that same token.
                    Messenger.Default.Send<NCMessages>(NCMessages.PleaseCloseProductComponent, "MainWindowTokenKey");
                }
                // The count goes up before the agent is shut down, so the animation covers the
                // shutdown and the wait for a session.
                if (!this.loadingDelay.Start(0))
                {
                    Reflection.ReflectionUtils.DoCallMethodSafe(this, "StartLoadingAnimation", false, true);
                }

                await this.ShutdownAsync();
                // The count is closed only when no game is installed. With an installed game it
                // stays at 1, so a following SaveAsync sees its Start return true and does not
                // restart the animation.
                if (!Reflection.ReflectionUtils.DoCallMethodSafe<bool>(this, "IsGameInstalled", false, false))
                {
                    this.loadingDelay.End();
                }
                // Polls every 500 ms until the login result has a non-empty session id; the loop
                // has no other exit apart from an exception.
                while (string.IsNullOrEmpty(Core.LauncherServiceLocatorReader.Invoke().LoginResult?.SessionId))
                {
                    await System.Threading.Tasks.Task.Delay(500);
                }

                Reflection.ReflectionUtils.DoCallMethodSafe(this, "ShowAdbeeLogo", false, true);
                Logger.Instance.Info("Timer NP Ticket Start.");
                // The timer is started only after a session id exists, so the first refresh comes
                // ten minutes after login at the earliest.
                this.npTicketTimer.Start();
                if (Reflection.ReflectionUtils.DoCallMethodSafe<bool>(this, "IsAutoStartAfterProductInit", false, false))
                {
                    // Not awaited, so the navigation steps below run while the load is still in
                    // progress.
                    SaveAsync(false);
                }

                // Without a selected game, the start page is left as it is.
                if (SelectedGame == null)
                {
                    return;
                }

                // When my page is available and the welcome page is not used, the browser moves
                // forward in its history; GoForward does nothing if there is no forward entry.
                if (Reflection.ReflectionUtils.DoCallMethodSafe<bool>(this, "IsMyPageAvailable", false, false) && !Authorization.UseWelcomePage)
                {
                    this.GoForward();
                }
                else
                {
                    // Without a signed-in user id the browser is refreshed instead of opening my page (the profile view).
                    if (string.IsNullOrEmpty(Core.LauncherServiceLocatorReader.Invoke().LoginResult?.UserId))
                    {
                        this.RefreshBrowser();
                    }
                    else
                    {
                        IsOpenProfileView = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; any step after the failing one is skipped.
                Logger.Instance.Error(ex.Message);
            }
        }
    }
}

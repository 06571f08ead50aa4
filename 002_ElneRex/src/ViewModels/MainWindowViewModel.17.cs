using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using Core;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.Games;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.ApplicationInsights;
using MPlayerAgentRemoteNet;
using NCDeviceNet.Enums;
using ElneRex.Helpers;
using ElneRex.Models;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using AldeNo;
using Newtonsoft.Json;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Async void handler: an exception rethrown at the end escapes to the caller's
        /// synchronization context instead of a returned task, so there is no caller to observe it.
        /// </summary>
        private async void OnStartGame(Game Game)
        {
            // Declared outside both try blocks so the outer finally can see whether launch was
            // confirmed; it stays false on every early return and on any exception.
            bool confirmed = false;
            try
            {
                try
                {
                    // Runs before the double-start guard and the null check, so it receives a null
                    // GID when no game is given.
                    GameRunningManager.Instance.MarkStarting(Game?.GID);
                    hasSubMenu = false;

                    // The counter is incremented before the check and is always decremented in the
                    // outer finally, so with one start running it reads 1; a second concurrent
                    // click reads 2 and is rejected.
                    if (Interlocked.Increment(ref downloadState) > 1)
                    {
                        AldeNoWrapper.Logger.Info(string.Format(EmbeddedStrings.ReadString(46316), downloadState));
                        CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.PendingStartGame);
                        return;
                    }

                    var updateCheckResult = await CheckForUpdatesAsync();
                    if (!updateCheckResult)
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance,
                            StartGameResponseCodes.LauncherSelfUpdate);
                        return;
                    }

                    if (Game == null)
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance,
                            StartGameResponseCodes.NotInstalledGame);
                        return;
                    }

                    var updateStatus = await UpdateList.GetUpdateStatusAsync(Game.Id);

                    // Only the IsGameUpdated result gates the start; the awaited status above is
                    // not read afterwards.
                    if (!UpdateList.IsGameUpdated(Game.Id))
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.GameStatusUpdate);
                        MessengerInstance.Send(SelectedGameGroup);
                        return;
                    }

                    var startGameResponse = await PrepareGameAsync(Game);
                    if (!startGameResponse)
                    {
                        return;
                    }

                    // Then check modem requirement
                    if (ServerStorage.Instance.ServiceRegion != ServiceRegions.NCS && !IsThereAnyInternet)
                    {
                        startGameResponse = await CheckRequirementModemConnected(Game.GameType);
                        if (!startGameResponse)
                        {
                            // Then check game role access
                            var roles = await launcher.Account.GetMyRolesAsync();
                            if (roles == null)
                            {
                                CommandResultReceived(MPlayerAgentManager.Instance,
                                    StartGameResponseCodes.AccountStatusUnknown);
                                return;
                            }

                            // Role access is required only on this path; an empty role list fails
                            // here, while a null list is reported separately as unavailable.
                            if (!roles.Any(IsRoleAllowed))
                            {
                                CommandResultReceived(MPlayerAgentManager.Instance,
                                    StartGameResponseCodes.AccountExpiredSubscription);

                                string title = LocalizedStrings.RoleRequirementTitle;
                                string message = LocalizedStrings.RoleRequirementMessage;
                                await ConfirmWindow.ShowAsync(title, message, "", "");

                                await ShowWebPageAsync(RequirementHelper.GetPageUrl(Game.GameType), null);
                                return;
                            }
                        }
                    }

                    string pathResult = await GetGamePathAsync(Game);
                    if (string.IsNullOrEmpty(pathResult))
                    {
                        return;
                    }

                    // Checked again after the awaits above, since an update may have begun while
                    // they ran.
                    if (UpdateList.IsUpdating(Game.Id))
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.GameStatusUpdate);
                        return;
                    }

                    var isInstalled = await CheckGameInstalledAsync(Game);
                    if (!isInstalled)
                    {
                        return;
                    }

                    AldeNoWrapper.Info(string.Format(EmbeddedStrings.ReadString(46511), Game.GID));

                    try
                    {
                        try
                        {
                            confirmed = await GameLauncherManager.LaunchGameAsync(Game.GID, pathResult);
                            CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.Success);
                        }
                        catch (FileNotFoundException fnfe)
                        {
                            AldeNoWrapper.Error(fnfe, ErrorHandling.CleanUpErrorDescription);
                            CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.GameStatusFailExeFile);
                            await PopupHelper.Show(LocalizedStrings.GameFileMissingMessage);
                            MessengerInstance.Send(EmbeddedStrings.ReadString(46601));
                            return;
                        }
                    }
                    finally
                    {
                        // Logs the confirmation result whether the launch returned, threw a
                        // FileNotFoundException or threw anything else.
                        AldeNoWrapper.Debug(string.Format(EmbeddedStrings.ReadString(46652), Game.GID, confirmed));
                    }

                    if (!confirmed)
                    {
                        // Same message as the missing-file path, so both failures lead to one
                        // notice.
                        MessengerInstance.Send(EmbeddedStrings.ReadString(46601));
                        return;
                    }

                    if (LauncherSettings.Instance.IsRecentGamesEnabled)
                    {
                        RecentGamesManager.Instance.Add(Game.GID);
                    }

                    GameStatistics.ReportGameStarted(Game.GID);
                }
                catch (Exception ex)
                {
                    // Wraps any failure, including ones raised by the awaited checks, and rethrows
                    // after the finally below has run.
                    throw new Exception(EmbeddedStrings.ReadString(46705), ex);
                }
            }
            finally
            {
                // Any path that did not confirm a launch, including early returns and exceptions,
                // triggers the stop call.
                if (!confirmed)
                {
                    GameRunningManager.Instance.StopIfSteamAway(Game?.GID);
                }

                AldeNoWrapper.Logger.Info(string.Format(EmbeddedStrings.ReadString(46742), Game?.GID));
                // Every path that got past MarkStarting reaches this decrement, including the
                // early return at the guard, so the counter drops back after a rejected second
                // start and the next click can proceed.
                Interlocked.Decrement(ref downloadState);
            }
        }

        /// <summary>
        /// Hands the outcome of a start to the agent manager, which answers a pending agent request.
        /// </summary>
        private void CommandResultReceived(MPlayerAgentManager manager, StartGameResponseCodes code)
        {
            manager.StartGameResponseCode = code;
        }
    }
}

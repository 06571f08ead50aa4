using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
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
using ElneRex.Helpers;
using ElneRex.Models;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using AldeNo;
using Newtonsoft.Json;
using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Async void handler: there is no caller to observe a failure, so it is reported and
        /// logged here.
        /// </summary>
        private async void OnStartGame(Game Game)
        {
            // Declared outside both try blocks so the outer finally can see whether launch was
            // confirmed; it stays false on every early return and on any exception.
            bool confirmed = false;
            // Set when the double-start guard refuses this click, whose finally must leave the
            // running start's pending game alone.
            bool rejected = false;
            try
            {
                try
                {
                    hasSubMenu = false;

                    // The counter is incremented before the check and is always decremented in the
                    // outer finally, so with one start running it reads 1; a second concurrent
                    // click reads 2 and is rejected.
                    if (Interlocked.Increment(ref downloadState) > 1)
                    {
                        Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(46316), downloadState));
                        CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.PendingStartGame);
                        rejected = true;
                        return;
                    }

                    // Runs after the double-start guard and before the null check, so it receives a
                    // null game id when no game is given.
                    GameRunningManager.Instance.AddPendingGame(Game?.GameId);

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

                    var updateStatus = Game.Updater == null ? GameUpdateStatus.Latest : await Game.Updater.CheckUpdateAsync();

                    // Only the updater's status gates the start; the awaited status above is not
                    // read afterwards.
                    if (Game.Updater?.Status == UpdaterStatus.UpdateNeeded)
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
                    if (LauncherServiceLocatorReader.Invoke().GetServiceRegion() != ServiceRegions.NCS && !System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                    {
                        startGameResponse = await UpdateInternetCafeProc(Game);
                        if (!startGameResponse)
                        {
                            // Then check game role access
                            var roles = await LauncherServiceLocatorReader.Invoke().GetMyRolesAsync();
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

                                string title = LocalizationManager.Strings.RoleRequirementTitle;
                                string message = LocalizationManager.Strings.RoleRequirementMessage;
                                await ConfirmWindow.ShowAsync(title, message, "", "");

                                await NavigateAsync(launcher.GameHomeUrl);
                                return;
                            }
                        }
                    }

                    string pathResult = Game.InstallPath;
                    if (string.IsNullOrEmpty(pathResult))
                    {
                        return;
                    }

                    // Checked again after the awaits above, since an update may have begun while
                    // they ran.
                    if (Game.Updater?.Status == UpdaterStatus.Updating)
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.GameStatusUpdate);
                        return;
                    }

                    var isInstalled = Game.IsInstalled;
                    if (!isInstalled)
                    {
                        return;
                    }

                    // The game token, with the second factor and device check when the platform asks
                    // for one; without it the start stops.
                    if (string.IsNullOrEmpty(await GetGameToken(Game)))
                    {
                        return;
                    }

                    Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(46511), Game.GameId));

                    try
                    {
                        try
                        {
                            await GameWorkManager.Instance.LaunchGameAsync(Game.GameId);
                            GameRunningManager.Instance.StartGame(Game);
                            confirmed = await GameRunningManager.Instance.ConfirmGameStart(Game.GameId);
                            CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.Success);
                        }
                        catch (FileNotFoundException fnfe)
                        {
                            Logger.Instance.Error(fnfe);
                            CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.GameStatusFailExeFile);
                            await PopupHelper.ShowAsync((string)LocalizationManager.Strings.GameFileMissingMessage);
                            MessengerInstance.Send(EmbeddedStrings.ReadString(46601));
                            return;
                        }
                    }
                    finally
                    {
                        // Logs the confirmation result whether the launch returned, threw a
                        // FileNotFoundException or threw anything else.
                        Logger.Instance.Debug(string.Format(EmbeddedStrings.ReadString(46652), Game.GameId, confirmed));
                    }

                    if (!confirmed)
                    {
                        // Same message as the missing-file path, so both failures lead to one
                        // notice.
                        MessengerInstance.Send(EmbeddedStrings.ReadString(46601));
                        return;
                    }

                    AppSettings.LastSelectedGameId = Game.GameId;

                    AppInsights.TrackEvent("GameStarted", new System.Collections.Generic.Dictionary<string, string> { { "GameId", Game.GameId } });
                }
                catch (Exception ex)
                {
                    // Any failure, including ones raised by the awaited checks, is reported to the
                    // agent and logged; nothing awaits this async void method to catch it.
                    CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.LauncherServiceError);
                    Logger.Instance.Error(new Exception(EmbeddedStrings.ReadString(46705), ex));
                }
            }
            finally
            {
                // Any path past the guard that did not confirm a launch, including early returns and
                // exceptions, triggers the stop call.
                if (!confirmed && !rejected)
                {
                    GameRunningManager.Instance.ReleasePendingGame(Game?.GameId);
                }

                Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(46742), Game?.GameId));
                // Every path that got past AddPendingGame reaches this decrement, including the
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

        /// <summary>
        /// True while the launcher itself is up to date; false while a self update is pending.
        /// </summary>
        private Task<bool> CheckForUpdatesAsync()
        {
            return Task.FromResult(!LauncherManager.Instance.IsSelfUpdateRequired);
        }

        /// <summary>
        /// A plain member's role does not open the game; any further role (staff, test, paid) does.
        /// </summary>
        private static bool IsRoleAllowed(MyRoles role)
        {
            return role != MyRoles.Member;
        }
    }
}

/*
 * Runs the pre-launch checks for a game in a fixed order: update, role, profile handling, play
 * agreement, profile sync, world occupation, then the executable, a notice alert, a confirmation,
 * file deletion and a file-change check. The first check that fails ends preparation, and the
 * method returns a flag read from an integer resource, where any nonzero value means true. One
 * profile result is fetched once and shared by the three profile steps. GetDynamicText builds
 * dynamic binder call sites to read a named member from a text source as a string, which supplies
 * the alert messages.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using Fenberia.Controls;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using Microsoft.CSharp.RuntimeBinder;
using ElneRex.Models.MPlayer;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Runs the update and profile checks for a game, then checks its install folder and files.
        /// </summary>
        private async Task<bool> PrepareGameAsync(Game game)
        {
            // If this check fails, preparation returns at once and none of the later checks or
            // file steps run.
            if (!await CheckGameUpdateAsync(game))
            {
                return ResourceReader.ReadInt32(15084) != 0;
            }

            if (!await GameRoleCheckCaller.Invoke(game))
            {
                return ResourceReader.ReadInt32(15096) != 0;
            }

            // The profile is fetched once, and this same object goes to handling, the agreement
            // check and sync.
            var profileResult = await GetUserProfileCaller.Call(LauncherServiceLocatorReader.Invoke());

            if (!await HandleProfileAsync(profileResult))
            {
                return ResourceReader.ReadInt32(15116) != 0;
            }

            // The profile's play-agreement check must follow its handling, and syncing must follow
            // that check, because all three work on the same result.
            if (!await CheckGamePlayAgreement(profileResult?.Profile))
            {
                return ResourceReader.ReadInt32(15128) != 0;
            }

            if (!await SyncProfileAsync(profileResult))
            {
                return ResourceReader.ReadInt32(15140) != 0;
            }

            if (!await CheckAvailableWorldOccupation())
            {
                return ResourceReader.ReadInt32(15152) != 0;
            }

            // The flag starts from a resource value; either branch below may overwrite it, and
            // only its final value decides the alert.
            bool showNotice = ResourceReader.ReadInt32(15156) != 0;

            // The existence check and the version read below each compute the same folder and
            // file-name pair from the game again.
            if (GameExeExistsCheck.Invoke(GameInstallFolderReader.Call(game), GetPathFileNameCaller.Call(GameExeFileNameReader.Call(game))))
            {
                // If the executable exists but its version string is null or empty, a response
                // code is recorded and a launcher error is shown in the current view, so the
                // notice and later steps are skipped.
                if (StringIsNullOrEmptyCaller.Invoke(GameExeFileVersionReader.Invoke(GameInstallFolderReader.Call(game), GetPathFileNameCaller.Call(GameExeFileNameReader.Call(game)))))
                {
                    StartGameResponseCodeWriter.Call(MPlayerAgentManagerReader.Invoke(), (StartGameResponseCodes)ResourceReader.ReadInt32(15160));
                    await ShowLauncherErrorCaller.Invoke((CysaNoError)ResourceReader.ReadInt32(15164), "", ResourceReader.ReadInt32(15168) != 0, ViewHolder.CurrentView);
                    return ResourceReader.ReadInt32(15180) != 0;
                }

                // The flag is reassigned only when both the updater's current version and the
                // full-download version are null or empty.
                if (StringIsNullOrEmptyCaller.Invoke(UpdaterCurrentVersionReader.Call(game)) && StringIsNullOrEmptyCaller.Invoke(FullDownloadVersionReader.Call(game)))
                {
                    showNotice = ResourceReader.ReadInt32(15184) != 0;
                }
            }
            else
            {
                // If the executable is missing, the flag takes another resource value.
                showNotice = ResourceReader.ReadInt32(15188) != 0;
            }

            if (showNotice)
            {
                // The response code is recorded before the alert is awaited.
                StartGameResponseCodeWriter.Call(MPlayerAgentManagerReader.Invoke(), (StartGameResponseCodes)ResourceReader.ReadInt32(15192));
                string message = GetDynamicText(ResourceReader.ReadInt32(15196), ResourceReader.ReadInt32(15200), EmbeddedStrings.ReadString(46540), ResourceReader.ReadInt32(15212));
                await OpenAlertWindowCaller.Invoke(message, "", "", "");
                return ResourceReader.ReadInt32(15224) != 0;
            }

            // If the confirmation resolves true, preparation stops here and no files are deleted.
            if (await ShowAvailableGameConfirmCaller.Call(GameWorkManagerReader.Invoke()))
            {
                return ResourceReader.ReadInt32(15236) != 0;
            }

            // Deletion runs before the change check, so HasFileChanges sees the files as they are
            // after deletion.
            DeleteGameFiles(game, ResourceReader.ReadInt32(15240) != 0);

            // The change check runs only for games with the check-before-run flag set; finding no
            // changes records a code and shows an alert.
            if (CheckBeforeRunReader.Call(game) && !HasFileChanges(game))
            {
                StartGameResponseCodeWriter.Call(MPlayerAgentManagerReader.Invoke(), (StartGameResponseCodes)ResourceReader.ReadInt32(15244));
                string message = GetDynamicText(ResourceReader.ReadInt32(15248), ResourceReader.ReadInt32(15252), EmbeddedStrings.ReadString(47114), ResourceReader.ReadInt32(15264));
                await OpenAlertWindowCaller.Invoke(message, "", "", "");
                return ResourceReader.ReadInt32(15276) != 0;
            }

            // This return is reached only when every check above has passed.
            return ResourceReader.ReadInt32(15280) != 0;
        }

        /// <summary>
        /// True when the game has no pending update; a game without an updater has nothing to
        /// update.
        /// </summary>
        private async Task<bool> CheckGameUpdateAsync(Game game)
        {
            // A null updater short-circuits, so CheckUpdateAsync is never awaited; any status
            // other than Latest counts as a pending update.
            return game.Updater == null || await game.Updater.CheckUpdateAsync() == GameUpdateStatus.Latest;
        }

        /// <summary>
        /// Reads a member of the shared text source by name and converts it to a string.
        /// </summary>
        private static string GetDynamicText(int convertFlags, int memberFlags, string memberName, int argumentFlags)
        {
            // The integer flags are cast to binder enums, and MainWindowViewModel is the
            // accessibility context; new call sites are created on every call.
            var convertSite = CallSite<Func<CallSite, object, string>>.Create(
                Binder.Convert((CSharpBinderFlags)convertFlags, typeof(string), typeof(MainWindowViewModel)));
            // The single argument info describes the receiver object whose member is read.
            var memberSite = CallSite<Func<CallSite, object, object>>.Create(
                Binder.GetMember((CSharpBinderFlags)memberFlags, memberName, typeof(MainWindowViewModel),
                    new[] { CSharpArgumentInfo.Create((CSharpArgumentInfoFlags)argumentFlags, NullTextHolder.Text) }));
            // The member is read from the object that LocalizedTextSourceReader.Invoke returns, and only
            // then converted to a string.
            return convertSite.Target(convertSite, memberSite.Target(memberSite, LocalizedTextSourceReader.Invoke()));
        }
    }
}

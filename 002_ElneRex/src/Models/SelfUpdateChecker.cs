/*
 * Decides whether the launcher must update itself and then applies the update. NeedSelfupdate
 * copies any command-line launcher id onto the launcher before asking the handler.
 * ExecuteSelfUpdate stops the local game and passes a filtered version list to the handler. On
 * success with an update pending, it starts the updater and shuts the application down; on
 * failure, it asks the user whether to update the launcher instead.
 */
using Fenberia.Controls;
using Fenberia.Data;
using ElneRex.Helpers;
using AldeNo;
using GameUpdateService.Updaters;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ElneRex.Models
{
    public class SelfUpdateChecker
    {
        /// <summary>
        /// 当前是否需要自更新
        /// </summary>
        /// <returns>Retrun true if need to update</returns>
        public static bool NeedSelfupdate(US4SelfUpdateHandler handler,Launcher launcher)
        {
            // The shipped launcher data names no id: the info server knows the launcher by the
            // one it was started with (/LauncherId), which the handler then checks and hands on.
            if (!string.IsNullOrEmpty(AppArgs.Instance.LauncherId))
                launcher.Id = AppArgs.Instance.LauncherId;
            return handler.CheckNeedUpdate();
        }

        /// <summary>
        /// When needUpdate is false, the handler still receives the version list, but no updater is
        /// started and the application keeps running.
        /// </summary>
        public static async Task ExecuteSelfUpdate(US4SelfUpdateHandler handler, bool needUpdate)
        {
            if (needUpdate)
            {
                Logger.Instance.Info("[SelfUpdateChecker] NeedSelfUpdate");
            }

            GameStartManagers.GameStartManager.Instance.KillLocalGameProcess();

            var versions = US4SelfUpdateHandler.CalcVersionsList();
            StringBuilder versionResults = new StringBuilder();
            List<string> assignedVersionList = new List<string>();
            assignedVersionList.Add("rc_p155.p");
            assignedVersionList.Add("rc_5.2.3.34");
            assignedVersionList.Add("rc_4.0.3.21");
            // The first entry from CalcVersionsList is always dropped.
            bool needsSkip = true;
            foreach (var item in versions)
            {
                if (needsSkip)
                {
                    needsSkip = false;
                    continue;
                }
                var strArr = item.Split(new char[] { '\\' });
                if (strArr[0] != null)
                {
                    var version = strArr[0].Replace("zip", "");
                    if (assignedVersionList.Find(x => x == version) != null)
                        continue;
                }
                // Each kept entry gets a leading ';', so kept entries "a" and "b" give ";a;b", and
                // none gives "".
                versionResults.Append(";" + item);
            }
            if (handler.ApplySelfUpdate(needUpdate, versionResults.ToString()))
            {
                if (needUpdate)
                {
                    // These steps must come before Shutdown ends the launcher.
                    US4SelfUpdateHandler.StartUpdater();
                    US4SelfUpdateHandler.ProcessRemainingOperations();
                    Application.Current.Shutdown();
                }
            }
            else
            {
                var title = LocalizationManager.GetString("COMMON_INFORMATION");
                string message = null;
                var button = LocalizationManager.GetString("COMMON_OK");
                var launcher = LauncherManager.Instance.SelectedGame?.Launcher ?? Launcher.Instance;
                // Without a launcher version, the popup shows a null message.
                if (!String.IsNullOrEmpty(launcher?.Version))
                {
                    message = LocalizationManager.GetString("LAUNCHER_INFORM_RESTARTAFTER_SELFUPDATE");
                }
                var result = await PopupHelper.ShowConfirmWindow(title, message, button);
                if (result == ConfirmWindowResult.OK)
                {
                    await US4SelfUpdateHandler.UpdateLauncherAsync(launcher?.Version);
                }
                else
                {
                    // Declining clears the self-update flag.
                    LauncherManager.Instance.SetSelfUpdateRequired(false);
                }
            }
        }
    }
}

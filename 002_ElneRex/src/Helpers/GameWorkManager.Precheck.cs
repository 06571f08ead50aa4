using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.Helpers
{
    /// <summary>
    /// What the start timer and the run precheck of GameWorkManager.TimerAndRun read: the works not yet
    /// finished, grouped by server group, and the checks of their game folders.
    /// </summary>
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        /// <summary>True while more than one queued work is running.</summary>
        private bool IsMultiRunning => GameWorks.Count(w => w.IsRunning) > 1;

        private IList<GameWork> NotCompleteWorks => GameWorks.Where(w => w.Status != UpdaterStatus.End).ToList();

        private Task<IList<IGrouping<string, GameWork>>> GroupsByExcutableGameWorks()
        {
            IList<IGrouping<string, GameWork>> groups = NotCompleteWorks.GroupBy(w => w.ServerGroup).ToList();
            return Task.FromResult(groups);
        }

        /// <summary>Passes when every work's game folder is set and its drive exists; otherwise gives the first bad folder.</summary>
        private (bool, string) CheckGameFilePath(IList<IGrouping<string, GameWork>> groups)
        {
            foreach (var work in groups.SelectMany(g => g))
            {
                var path = work.InstalledGame?.InstallPath;
                if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path) || !Directory.Exists(Path.GetPathRoot(path)))
                    return (false, path);
            }
            return (true, null);
        }

        /// <summary>No software is listed as blocking a game here, so no prompt is shown.</summary>
        private Task<ConfirmWindowResult> CheckInBlockingSoftware(IList<IGrouping<string, GameWork>> groups)
        {
            return Task.FromResult(ConfirmWindowResult.None);
        }

        private void OtherGroupGameStarting()
        {
            Messenger.Default.Send(nameof(OtherGroupGameStarting));
        }

        private void OnKillingSignalled()
        {
            Messenger.Default.Send(nameof(OnKillingSignalled));
        }
    }

    /// <summary>Sends an error, under the code of the place it happened, to telemetry.</summary>
    internal static class ErrorReportHelper
    {
        internal static void SendError(string code, Exception ex)
        {
            Fenberia.Infrastructure.AppInsights.TrackException(ex, new Dictionary<string, string> { { "Code", code } });
        }
    }
}

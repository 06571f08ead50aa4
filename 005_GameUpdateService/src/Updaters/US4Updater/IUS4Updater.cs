/*
 * Contract for a game updater. Init binds it to a game, an install path and an optional exclusion
 * list, then Start, Stop, Pause and Resume control the run. It reports through update events, a
 * separate recover event set (check, check progress, start, progress, end), and status and common
 * events. All of these use GameUpdaterBase delegate types except UpdateError, which uses
 * EventHandler with UpdateErrorData.
 */
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using System;

namespace GameUpdateService.Updaters.US4Updater
{
    public interface IUS4Updater
    {
        #region Events
        event GameUpdaterBase.UpdateStartDelegate UpdateStart;
        event GameUpdaterBase.UpdateProgressDelegate UpdateProgress;
        event EventHandler<UpdateErrorData> UpdateError;
        event GameUpdaterBase.UpdatePrepareDelegate UpdatePrepare;
        event GameUpdaterBase.UpdateStopDelegate UpdateStop;
        event GameUpdaterBase.UpdateCompleteDelegate UpdateComplete;

        event GameUpdaterBase.RecoverCheckDelegate RecoverCheck;
        event GameUpdaterBase.RecoverCheckProgressDelegate RecoverCheckProgress;
        event GameUpdaterBase.RecoverStartDelegate RecoverStart;
        event GameUpdaterBase.RecoverProgressDelegate RecoverProgress;
        event GameUpdaterBase.RecoverEndDelegate RecoverEnd;


        event GameUpdaterBase.UpdateStatusEventDelegate UpdateStatusEvent;

        event GameUpdaterBase.UpdateCommonEventDelegate UpdateCommonEvent;

        #endregion
        UpdateMode Mode { get; }
        int LocalGlobalVersion { get; }


        /// <summary>
        /// exclusionList defaults to null, so callers may pass only the game and install path.
        /// </summary>
        void Init(GameInfo game, string installPath, LanguagePackageUpdateFiles exclusionList = null);


        void Start();
        void Stop();
        void Pause();
        void Resume();
    }
}

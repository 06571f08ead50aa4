/*
 * Contract for downloading setup files. Init supplies the file list and target folder, then Start,
 * Stop, Pause and Resume drive the run, which reports through install events typed with
 * GameUpdaterBase delegates. Dispose is declared directly, not inherited from IDisposable.
 */
using System.Collections.Generic;

namespace GameUpdateService.Updaters.SetupFileDownloader
{
    public interface ISetupFileDownloader
    {
        #region Events
        event GameUpdaterBase.UpdateStartDelegate InstallStart;
        event GameUpdaterBase.UpdateProgressDelegate InstallProgress;
        event GameUpdaterBase.UpdateErrorDelegate InstallError;
        event GameUpdaterBase.UpdatePrepareDelegate InstallPrepare;
        event GameUpdaterBase.UpdateStopDelegate InstallStop;
        event GameUpdaterBase.UpdateCompleteDelegate InstallComplete;
        event GameUpdaterBase.CheckInstallerSizeDelegate CheckInstallerSizeCheck;
        #endregion

        void Init(IList<string> fileList, string downloadPath);
        void Start();
        void Stop();
        void Pause();
        void Resume();

        void CheckInstallerSize();

        void Dispose();
    }
}

/*
 * Holds the shared state and plumbing of the US4 updaters: install path, game, levels, versions
 * and language exclusions, with the version values read from VersionInfo_<GameId>.ini by
 * InitializeVersionInfos. Init has to run before anything that touches the ini, because every ini
 * path is built from _Game and _InstallPath. Subclasses report progress, errors and recovery
 * through the protected On* methods and download through DownloadByHttpWebRequester. They persist
 * progress through UpdateVersionInfoFile, which writes the keys it is given and then reloads every
 * version field, so memory and file stay in step.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using GameUpdateService.Updaters.US4Updater.US4UpdateMode;
using AldeNo;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GameUpdateService.Updaters.US4Updater
{
    public abstract class US4UpdateBase : IUS4Updater
    {
        protected string _InstallPath;
        protected GameInfo _Game;
        protected int _TotalLevel;
        protected bool _NeedsLanguagePackageUpdate;
        protected LanguagePackageUpdateFiles _LanguagePackageUpdateFiles;
        /// <summary>
        /// The remote version is 0 when no game is set. A positive ForceGV overrides the game's
        /// GlobalVersion; for example, ForceGV 12 with GlobalVersion 14 gives 12.
        /// </summary>
        protected int _RemoteGlobalVersion
        {
            get
            {
                if (_Game == null)
                {
                    return 0;
                }

                if (_Game.ForceGV > 0)
                {
                    return _Game.ForceGV;
                }

                return _Game.GlobalVersion;
            }
        }
        public int LocalGlobalVersion { get; protected set; }
        /// <summary>
        /// Number of global versions between local and remote. It is recomputed on every ini reload
        /// and divides preparation progress in the sequential updater.
        /// </summary>
        protected int _GlobalVersionCount;
        protected int _DownloadIndex;
        protected int _LocalLevel;

        public UpdateMode Mode { get; protected set; } = UpdateMode.US4;

        public abstract void Start();
        public abstract void Stop();
        public abstract void Pause();
        public abstract void Resume();

        public event GameUpdaterBase.UpdateStartDelegate UpdateStart;
        public event GameUpdaterBase.UpdateProgressDelegate UpdateProgress;
        public event EventHandler<UpdateErrorData> UpdateError;
        public event GameUpdaterBase.UpdatePrepareDelegate UpdatePrepare;
        public event GameUpdaterBase.UpdateStopDelegate UpdateStop;
        public event GameUpdaterBase.UpdateCompleteDelegate UpdateComplete;
        public event GameUpdaterBase.RecoverCheckDelegate RecoverCheck;
        public event GameUpdaterBase.RecoverCheckProgressDelegate RecoverCheckProgress;
        public event GameUpdaterBase.RecoverStartDelegate RecoverStart;
        public event GameUpdaterBase.RecoverProgressDelegate RecoverProgress;
        public event GameUpdaterBase.RecoverEndDelegate RecoverEnd;
        public event GameUpdaterBase.UpdateStatusEventDelegate UpdateStatusEvent;
        public event GameUpdaterBase.UpdateCommonEventDelegate UpdateCommonEvent;

        protected virtual void OnUpdateStart()
        {
            UpdateStart?.Invoke();
        }

        protected virtual void OnUpdateProgress(int progress, long currentDownloadSize)
        {
            UpdateProgress?.Invoke(progress, currentDownloadSize);
        }

        protected virtual void OnUpdateError(object sender, UpdateErrorData errorData)
        {
            // Stop is called before the UpdateError subscribers run, so every reported error also
            // stops the update.
            Stop();
            UpdateError?.Invoke(sender, errorData);
        }

        protected virtual void OnUpdatePrepare(long downloadSize)
        {
            UpdatePrepare?.Invoke(downloadSize);
        }

        protected virtual void OnUpdateStop()
        {
            UpdateStop?.Invoke();
        }

        protected virtual void OnUpdateComplete()
        {
            UpdateComplete?.Invoke();
        }

        protected virtual void OnUpdateStatusEvent(UpdaterStatus status, UpdaterSubStatus subStatus)
        {
            UpdateStatusEvent?.Invoke(status, subStatus);
        }

        protected virtual void OnUpdateCommonEvent(CommonEventArgs common)
        {
            UpdateCommonEvent?.Invoke(common);
        }

        protected virtual void OnRecoverStartEvent(long downloadSize)
        {
            RecoverStart?.Invoke(downloadSize);
        }

        protected virtual void OnRecoverProgressEvent(int progress, long currentDownloadSize)
        {
            RecoverProgress?.Invoke(progress, currentDownloadSize);
        }

        protected virtual void OnRecoverEndEvent()
        {
            RecoverEnd?.Invoke();
        }

        protected virtual void OnRecoverCheckEvent()
        {
            RecoverCheck?.Invoke();
        }

        protected virtual void OnRecoverCheckProgressEvent(int progress, long currentDownloadSize)
        {
            RecoverCheckProgress?.Invoke(progress, currentDownloadSize);
        }

        public virtual void Init(GameInfo game, string installPath, LanguagePackageUpdateFiles exclusionList = null)
        {
            _Game = game;
            _InstallPath = installPath;
            // A non-null exclusion list on its own turns on language-package filtering.
            _NeedsLanguagePackageUpdate = exclusionList != null;
            _LanguagePackageUpdateFiles = exclusionList;
            InitializeVersionInfos();
        }

        protected void InitializeVersionInfos()
        {
            string versionInfoPath = Path.Combine(_InstallPath, $"VersionInfo_{_Game.GameId}.ini");

            // Each key is read twice: once to test for an empty string and once to parse it. A
            // missing or empty key gives 0, while a non-numeric value makes Convert.ToInt32 throw.
            _LocalLevel = IniHelper.ReadIniFile("VersionInfo", "LocalLevel", versionInfoPath) == string.Empty ? 0 : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "LocalLevel", versionInfoPath));
            LocalGlobalVersion = IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", versionInfoPath) == string.Empty ? 0 : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", versionInfoPath));
            // Example: remote 14 and local 10 give 4. This follows _RemoteGlobalVersion, so a
            // ForceGV changes it.
            _GlobalVersionCount = _RemoteGlobalVersion - LocalGlobalVersion;
            _DownloadIndex = IniHelper.ReadIniFile("VersionInfo", "DownloadIndex", versionInfoPath) == string.Empty ? 0 : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "DownloadIndex", versionInfoPath));

            // This is the "total" entry of the game's Levels attribute. When that attribute is
            // null, the whole chain yields null and Convert.ToInt32 returns 0.
            _TotalLevel = Convert.ToInt32(_Game.MapAttribute[GameInfoKind.Levels]?.FirstOrDefault(x => x.Key == "total").Value);
        }

        protected async Task<bool> DownloadByHttpWebRequester(CancellationToken token, string destinationPath, string url, HttpWebRequester.DownloadProgressDelegate callback, bool isSend = true)
        {
            try
            {
                // A new client is made for each call, so the progress callback is attached only to
                // this one download.
                HttpWebRequester client = new HttpWebRequester();
                if (callback != null)
                {
                    client.DownloadProgressChanged += callback;
                }

                Logger.Instance.Debug("DownloadByHttpWebRequester : " + url);

                await client.DownloadFileByHttpWebRequest(token, destinationPath, url, isSend);

                return true;
            }
            catch (OperationCanceledException e)
            {
                Logger.Instance.Error(e);
                return false;
            }
            catch (Exception e)
            {
                // Cancellation returns false without an event. Other failures raise error 18, with
                // the URL both in the code text and in Properties, and stop the update through
                // OnUpdateError.
                Logger.Instance.Error(e);
                UpdateErrorData errorData = new UpdateErrorData(18, $"DR_{url}", e);
                errorData.Properties.Add("URL", url);
                OnUpdateError(this, errorData);
                return false;
            }
        }

        protected bool UpdateVersionInfoFile(VersionInfoProperties versioninfo)
        {
            var fullPath = Path.Combine(_InstallPath, $"VersionInfo_{_Game.GameId}.ini");
            // A missing ini file is created before any write. If creation fails, nothing is
            // written and false is returned.
            if (!new System.IO.FileInfo(fullPath).Exists)
            {
                if (!DirectoryHelper.CreateDirectoryWithFile(fullPath))
                {
                    return false;
                }
            }

            // The ini is set to Hidden on every write, whether it was just created or already
            // existed.
            File.SetAttributes(fullPath, FileAttributes.Hidden);

            // Only non-empty properties are written, so a call changes just the keys it sets and
            // leaves the others as they were.
            if (!string.IsNullOrEmpty(versioninfo.GlobalVersion))
            {
                IniHelper.WriteIniFile(versioninfo.VersionInfo, "GlobalVersion", versioninfo.GlobalVersion, fullPath);
            }

            if (!string.IsNullOrEmpty(versioninfo.DownloadIndex))
            {
                IniHelper.WriteIniFile(versioninfo.VersionInfo, "DownloadIndex", versioninfo.DownloadIndex, fullPath);
            }

            if (!string.IsNullOrEmpty(versioninfo.DownloadLevel))
            {
                IniHelper.WriteIniFile(versioninfo.VersionInfo, "DownloadLevel", versioninfo.DownloadLevel, fullPath);
            }

            if (!string.IsNullOrEmpty(versioninfo.LocalLevel))
            {
                IniHelper.WriteIniFile(versioninfo.VersionInfo, "LocalLevel", versioninfo.LocalLevel, fullPath);
            }

            if (!string.IsNullOrEmpty(versioninfo.LanguagePackage))
            {
                IniHelper.WriteIniFile(versioninfo.VersionInfo, "LanguagePackage", versioninfo.LanguagePackage, fullPath);
            }

            // Reloading after the writes refreshes _LocalLevel, LocalGlobalVersion,
            // _GlobalVersionCount, _DownloadIndex and _TotalLevel from the file. In the level
            // updater this is what moves _LocalLevel forward between levels.
            InitializeVersionInfos();

            return true;
        }
    }
}

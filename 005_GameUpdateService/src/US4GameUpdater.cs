/*
 * Runs game updates and file checks through an IUS4Updater, turning its events into the base
 * updater's status, progress and download-size properties. NeedsUpdate reloads a hidden
 * VersionInfo_<GameId>.ini under the install path through InitializeVersionInfos. It then compares
 * the stored global version, language level and download index with the values carried by the
 * Game. UpdateGameAsync and FileCheckGameAsync each build a new updater, call Init, attach
 * handlers and then Start it. Pause, resume and cancel act on whichever updater was created last,
 * so they do nothing on the updater until one of those two methods has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using GameUpdateService.Updaters;
using GameUpdateService.Updaters.SetupFileDownloader;
using GameUpdateService.Updaters.US4Updater;
using AldeNo;
using System.IO;
using FileInfo = System.IO.FileInfo;

namespace GameUpdateService
{
    /// <summary>
    /// The class reaches no network itself: all transfer and checking is done by the IUS4Updater it
    /// creates, and this class only maps that updater's callbacks onto the shared state of
    /// WindowsGameUpdater.
    /// </summary>
    public class US4GameUpdater : WindowsGameUpdater
    {
        private readonly string _RepositoryAddress;

        /// <summary>
        /// Holds remote minus local global version, recomputed on every InitializeVersionInfos
        /// call; for example remote 12 and local 9 give 3.
        /// </summary>
        private int _GlobalVersionCount;

        /// <summary>
        /// GlobalVersion read from the INI file, or 0 when the key is empty.
        /// </summary>
        private int _LocalGlobalVersion;

        /// <summary>
        /// Threshold for LocalLevel in UpdateVersionInfoFile: only a level above 1 marks the game
        /// as startable there.
        /// </summary>
        private const int DefaultUpdaterLevelKey = 1;

        private string _ServiceRegionId;

        private ISetupFileDownloader _SetupDownloader;

        /// <summary>
        /// The updater created by the last UpdateGameAsync or FileCheckGameAsync call; it is null
        /// until one of them runs, hence the null-conditional calls in pause, resume and cancel.
        /// </summary>
        private IUS4Updater _Updater;

        /// <summary>
        /// Total language level taken from the game's "total" attribute, compared with _LocalLevel
        /// in NeedsUpdate.
        /// </summary>
        private int _TotalLevel;
        private int _LocalLevel;
        /// <summary>
        /// DownloadIndex read from the INI file; a larger Game.DownloadIndex means a hot patch is
        /// pending.
        /// </summary>
        private int _DownloadIndex;

        #region Constructor
        public US4GameUpdater(Game game) : base(game)
        {
            _RepositoryAddress = Game.RepositoryUrl;
            // The install step downloads the game's full-download address (the info server's or the catalogue's).
            FullDownloadUrlList = string.IsNullOrEmpty(Game.FullDownloadUrl) ? null : new List<string> { Game.FullDownloadUrl };
            // Starts false; the CanPlayGame common event during an update turns it on, and
            // RecoverStart and RecoverEnd use it to hide and reshow the progress indicator.
            IsLevelUpdatePossibleGameStatus = false;
        }

        #endregion

        #region Properties
        /// <summary>
        /// ForceGV overrides the catalogue version whenever it is positive: ForceGV 0 with
        /// GlobalVersion 12 yields 12, ForceGV 10 yields 10. A null Game yields 0.
        /// </summary>
        private int _RemoteGlobalVersion
        {
            get
            {
                if (Game == null)
                    return 0;

                return Game.ForceGV > 0 ? Game.ForceGV : Game.GlobalVersion;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Makes sure the version file exists, hides it, reloads the cached version values from it
        /// and returns false only when the file could not be created.
        /// </summary>
        protected bool UpdateVersionInfoFile(VersionInfoProperties versioninfo)
        {
            string verisonInfoFile = Path.Combine(InstallPath, $"VersionInfo_{Game.GameId}.ini");

            if (!new FileInfo(verisonInfoFile).Exists)
            {
                if (!DirectoryHelper.CreateDirectoryWithFile(verisonInfoFile))
                    return false;
            }

            // Hidden is applied on every call, whether the file was just created or already
            // present.
            File.SetAttributes(verisonInfoFile, FileAttributes.Hidden);

            // Reloading here keeps _LocalLevel current before the startable check below reads it.
            InitializeVersionInfos();

            if (_LocalLevel > DefaultUpdaterLevelKey)
                CanStartGame = true;
            return true;
        }

        /// <summary>
        /// The base class is paused first, then the updater is stopped; the UpdateStop handler
        /// later maps the current SubStatus to Paused.
        /// </summary>
        public override async Task PauseCurrentActionAsync()
        {
            await base.PauseCurrentActionAsync();
            _Updater?.Stop();
        }

        public override async Task ResumeCurrentActionAsync()
        {
            await base.ResumeCurrentActionAsync();
            _Updater?.Resume();
        }

        /// <summary>
        /// Cancelling also uses Stop; the UpdateStop handlers tell it apart from a pause only by
        /// SubStatus, where Cancelling becomes Cancelled.
        /// </summary>
        public override async Task CancelCurrentActionAsync()
        {
            await base.CancelCurrentActionAsync();
            _Updater?.Stop();
        }

        public override async Task UpdateGameAsync()
        {
            IsLevelUpdatePossibleGameStatus = false;
            IsPreparingWork = true;

            // NeedsUpdate runs first and refreshes status and the cached INI values; the language
            // flag is set by NeedsLanguagePackageUpdateAsync. When neither asks for work the
            // method finishes at once without creating an updater.
            if (await NeedsUpdate() == false && NeedsLanguagePackageUpdate == false)
            {
                TransitionFinishState();
                return;
            }

            _Updater = new Updaters.US4Updater.US4Updater();

            // Init receives the language file split, which may be null when the game lists no
            // language packages.
            _Updater.Init(Game, InstallPath, GetLanguagePackageUpdateFileList());

            // Clearing PropertyBag on start drops values from a previous run before UpdatePrepare
            // refills them.
            _Updater.UpdateStart += delegate
            {
                PropertyBag.Clear();
                IsPreparingWork = false;
                OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.Ready, true);
            };

            // PropertyBag records mode, versions and total size for reporting. ToVersion is
            // Game.GlobalVersion itself, not the ForceGV-adjusted value.
            _Updater.UpdatePrepare += delegate(long totalDownloadSize)
            {
                PropertyBag.UpdateMode = _Updater.Mode;
                PropertyBag.FromVersion = _Updater.LocalGlobalVersion;
                PropertyBag.ToVersion = Game.GlobalVersion;
                PropertyBag.DownloadSize = totalDownloadSize;
                OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.CalculateTotalFileSize, false);
                DownloadTotalSize = totalDownloadSize;
            };

            _Updater.UpdateProgress += delegate(int progress, long downoloadSize)
            {
                // Late progress callbacks are dropped while cancelling or after the state has gone
                // back to UpdateNeeded, so they cannot switch the status back to Updating.
                if (Status != UpdaterStatus.Cancelling && Status != UpdaterStatus.UpdateNeeded)
                {
                    OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.AddFileUpdateJob, false);
                    CurrentDownloadSize = downoloadSize;
                    Progress = progress;
                }
            };

            _Updater.RecoverCheck += delegate
            {
                OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.RecoverFileCheck, true);
            };

            _Updater.RecoverCheckProgress += delegate(int progress, long downloadSize)
            {
                OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.RecoverFileCheck, false);
                CurrentDownloadSize = downloadSize;
                Progress = progress;
            };
            
            // Recovery is reported first as a bare Recovering state and then with the
            // AddFileUpdateJob substatus; the total download size is replaced by the recovery
            // total.
            _Updater.RecoverStart += delegate(long totalDownloadSize)
            {
                OnStatusChanged(UpdaterStatus.Recovering, UpdaterSubStatus.None, false);
                OnStatusChanged(UpdaterStatus.Recovering, UpdaterSubStatus.AddFileUpdateJob, false);
                DownloadTotalSize = totalDownloadSize;


                // While the game is already playable mid-update the indicator is hidden for the
                // length of the recovery; RecoverEnd shows it again.
                if (IsLevelUpdatePossibleGameStatus)
                {
                    ShowProgressIndicator = false;
                }
            };

            // Recovery progress is reported under the Updating status, guarded the same way as
            // UpdateProgress.
            _Updater.RecoverProgress += delegate(int progress, long downoloadSize)
            {
                if (Status != UpdaterStatus.Cancelling && Status != UpdaterStatus.UpdateNeeded)
                {
                    OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.AddFileUpdateJob, false);
                    CurrentDownloadSize = downoloadSize;
                    Progress = progress;
                }
            };

            _Updater.RecoverEnd += delegate
            {
                if (IsLevelUpdatePossibleGameStatus)
                {
                    ShowProgressIndicator = true;
                }
            };

            _Updater.UpdateError += delegate(object obj, UpdateErrorData errorData)
            {
                IsPreparingWork = false;
                // The error is raised first; progress then resets to 0 and the current status is
                // kept, with only the substatus set to ErrorOccurred.
                OnErrorDataEvent(ErrorType.GameUpdateError, "UpdateGameError", errorData.ErrorCode, errorData.ErrorMessage,
                            errorData.ErrorException);
                Progress = 0f;
                OnStatusChanged(Status, UpdaterSubStatus.ErrorOccurred, false);
            };

            _Updater.UpdateComplete += delegate
            {
                InitializeUpdateCondition();

                TransitionFinishState();
            };

            _Updater.UpdateStop += delegate
            {
                IsPreparingWork = false;
                // Active phases become Paused and Cancelling becomes Cancelled; any other
                // substatus is left unchanged.
                switch (SubStatus)
                {
                    case UpdaterSubStatus.CalculateTotalFileSize:
                    case UpdaterSubStatus.CreateFileUpdateJobList:
                    case UpdaterSubStatus.AddFileUpdateJob:
                    case UpdaterSubStatus.CheckUpdateInfo:
                    case UpdaterSubStatus.Ready:
                        OnStatusChanged(Status, UpdaterSubStatus.Paused, false);
                        break;
                    case UpdaterSubStatus.Cancelling:
                        OnStatusChanged(Status, UpdaterSubStatus.Cancelled, false);
                        break;
                }
            };

            _Updater.UpdateStatusEvent += delegate(UpdaterStatus status, UpdaterSubStatus substatus)
            {
                OnStatusChanged(status, substatus, true);
            };

            // Params is an object array whose layout depends on What. The casts unbox, so the
            // first element must be a boxed bool or float exactly, or an InvalidCastException is
            // thrown.
            _Updater.UpdateCommonEvent += delegate(CommonEventArgs common)
            {
                switch (common.What)
                {
                    case CommonParameterType.ShowProgressIndicatorCommonParameter:
                        ShowProgressIndicator = (bool)((object[])common.Params)[0];
                        ProgressIndicatorPosition = Convert.ToDouble(((object[])common.Params)[1]);
                        break;
                    case CommonParameterType.UpdateProgressCommonParameter:
                        Progress = (float)((object[])common.Params)[0];
                        break;
                    // Marks the game startable while the update is still running, which also
                    // enables the recovery indicator handling above.
                    case CommonParameterType.CanPlayGameCommonParameter:
                        CanStartGame = true;
                        IsLevelUpdatePossibleGameStatus = true;
                        break;
                }

                // Every common event is forwarded, including kinds not handled in the switch.
                OnCommonEvent(common);
            };

            _Updater.Start();
        }

        /// <summary>
        /// Splits the game's language package map into the file for the selected language and the
        /// files for every other locale. It returns null when the game has no such map.
        /// </summary>
        private LanguagePackageUpdateFiles GetLanguagePackageUpdateFileList()
        {
            LanguagePackageUpdateFiles files = new LanguagePackageUpdateFiles();

            var fileList = Game.MapInfo[GameInfoKind.LanguagePackageFilesHash];
            if (fileList != null)
            {
                foreach (var file in fileList)
                {
                    if (file.Key == Game.SelectedLanguage.Code)
                    {
                        // Forward slashes become backslashes, so "lang/en.pak" becomes
                        // "lang\en.pak". If no key matches the selected code, IncludingFile is
                        // never assigned here.
                        files.IncludingFile = new LanguagePackageFile() {
                                                                            Locale = file.Key,
                                                                            FileName = file.Value.Replace("/", @"\")
                                                                        };
                    }
                    else
                    {
                        files.ExcludingFiles.Add(new LanguagePackageFile() {
                                                                            Locale = file.Key, 
                                                                            FileName = file.Value.Replace("/", @"\")
                                                                          });
                    }
                }

                return files;
            }

            return null;
        }

        /// <summary>
        /// Returns a completed task immediately; the check itself goes on through the updater's
        /// events after Start.
        /// </summary>
        public override Task FileCheckGameAsync()
        {
            IsPreparingWork = true;
            OnStatusChanged(UpdaterStatus.FileChecking, UpdaterSubStatus.None, false);
            PropertyBag.Clear();

            // File checking always uses the CheckedWithServer mode from the factory, unlike
            // UpdateGameAsync, which constructs US4Updater directly.
            _Updater = US4UpdaterFactory.Creator(UpdateMode.CheckedWithServer);
            _Updater.Init(Game, InstallPath, GetLanguagePackageUpdateFileList());

            _Updater.UpdateStart += delegate
            {
                IsPreparingWork = false;
                OnStatusChanged(UpdaterStatus.FileChecking, UpdaterSubStatus.Ready, true);
            };

            _Updater.UpdatePrepare += delegate(long totalDownloadSize)
            {
                PropertyBag.UpdateMode = _Updater.Mode;
                PropertyBag.FromVersion = _Updater.LocalGlobalVersion;
                PropertyBag.ToVersion = Game.GlobalVersion;
                PropertyBag.DownloadSize = totalDownloadSize;
                DownloadTotalSize = totalDownloadSize;
                // CurrentDownloadSize is reset because the common event handler below adds to it
                // incrementally.
                CurrentDownloadSize = 0;

                // Ready is raised again only when the check found something to download; a total
                // of 0 leaves the status as it is.
                if (totalDownloadSize != 0L)
                OnStatusChanged(UpdaterStatus.FileChecking, UpdaterSubStatus.Ready, false);
            };

            _Updater.UpdateProgress += delegate(int progress, long downoloadSize)
            {
                CurrentDownloadSize = downoloadSize;
                Progress = progress;
                // Download progress during a file check is shown as Recovering.
                OnStatusChanged(UpdaterStatus.Recovering, UpdaterSubStatus.AddFileUpdateJob, false);
            };

            _Updater.UpdateError += delegate(object obj, UpdateErrorData errorData)
            {
                InitializeUpdateCondition();

                OnErrorDataEvent(ErrorType.GameUpdateError, "FileCheckGameError", errorData.ErrorCode, errorData.ErrorMessage,
                            errorData.ErrorException);
                OnStatusChanged(Status, UpdaterSubStatus.ErrorOccurred, false);
            };

            _Updater.UpdateComplete += delegate
            {
                InitializeUpdateCondition();

                TransitionFinishState();
            };

            _Updater.UpdateStop += delegate
            {
                IsPreparingWork = false;
                InitializeUpdateCondition();
                switch (SubStatus)
                {
                    case UpdaterSubStatus.CalculateTotalFileSize:
                    case UpdaterSubStatus.CreateFileUpdateJobList:
                    case UpdaterSubStatus.AddFileUpdateJob:
                    case UpdaterSubStatus.CheckUpdateInfo:
                    case UpdaterSubStatus.Ready:
                        OnStatusChanged(Status, UpdaterSubStatus.Paused, false);
                        break;
                    case UpdaterSubStatus.Cancelling:
                        OnStatusChanged(Status, UpdaterSubStatus.Cancelled, false);
                        break;
                }
            };

            _Updater.UpdateStatusEvent += delegate(UpdaterStatus status, UpdaterSubStatus substatus)
            {
                OnStatusChanged(status, substatus, false);
            };

            // Expects Params as [float progress, double total size, double size increment]. The
            // total is replaced when it changes, and the increment adds to CurrentDownloadSize;
            // for example increments 100 and 250 after a reset give 350.
            _Updater.UpdateCommonEvent += delegate(CommonEventArgs common)
            {
                Progress = (float)((object[])common.Params)[0];
                if (DownloadTotalSize != (double)((object[])common.Params)[1])
                {
                    DownloadTotalSize = (double)((object[])common.Params)[1];
                }
                CurrentDownloadSize += (double)((object[])common.Params)[2];

                OnCommonEvent(common);
            };

            _Updater.Start();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Appends "relativePath:length:hash" entries for the files inside each subdirectory of the
        /// given directory, recursing into every subdirectory it keeps. Files sitting directly in
        /// the starting directory are not listed.
        /// </summary>
        private void GetFileInfoFromInstallPath(string directory, ref List<string> fileInfos, string withoutString = null)
        {
            try
            {
                foreach (var target in Directory.GetDirectories(directory))
                {
                    if (string.IsNullOrEmpty(withoutString) == true || target.Contains(withoutString) == false)
                    {
                        foreach (var file in Directory.GetFiles(target))
                        {
                            FileInfo fileinfo = new FileInfo(file);
                            // The relative path is made by removing InstallPath from the full
                            // path; a null InstallPath removes nothing.
                            string temp = string.Format("{0}:{1}:{2}", file.Replace(InstallPath ?? "", ""), fileinfo.Length,
                                                        FilePatchHelper.MakeFileHash(file));
                            fileInfos.Add(temp);
                        }
                        GetFileInfoFromInstallPath(target, ref fileInfos);
                    }

                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                // The failure is logged and rethrown with its original stack trace, so callers
                // still see it.
                throw;
            }
        }

        /// <summary>
        /// Completes synchronously. Any one of three checks can mark an update as needed: version
        /// mismatch, missing language level and newer hot patch.
        /// </summary>
        protected override Task<bool> NeedsUpdate()
        {
            bool isExistVersionInfoFile = false;

            // 1. Check VersionInfo File existent
            var versionInfoFilePath = Path.Combine(InstallPath, $"VersionInfo_{Game.GameId}.ini");
            // A missing version file is created first; if that fails the method reports no update
            // needed.
            if (new FileInfo(versionInfoFilePath).Exists == false)
                if (UpdateVersionInfoFile(new VersionInfoProperties()) == false)
                    return Task.FromResult(false);

            InitializeVersionInfos();

            // 2. Compare Local Global Version and Remote Global Version 
            if (_RemoteGlobalVersion != _LocalGlobalVersion)
                isExistVersionInfoFile = true;

            // 3. Check In-game language mode pack available
            var inGameLangPackUseFlag = Game.MapAttribute[GameInfoKind.InGameLangPackUseFlag]?.FirstOrDefault(x => x.Key == "use").Value;
            // Needs the in-game language pack flag "on", a non-negative local level and a larger
            // total, for example total 3 with local 1.
            if (inGameLangPackUseFlag == "on" && _LocalLevel > -1 && _TotalLevel > _LocalLevel)
            {
                isExistVersionInfoFile = true;
            }

            // 4. For Hotpatch
            if (Game.DownloadIndex > _DownloadIndex)
            {
                isExistVersionInfoFile = true;
            }

            if (isExistVersionInfoFile)
            {
                // UpdateNeeded is only set from a fully idle state, so an update already running
                // keeps its status.
                if (Status == UpdaterStatus.None && SubStatus == UpdaterSubStatus.None)
                {
                    OnStatusChanged(UpdaterStatus.UpdateNeeded, SubStatus, false);
                }

                // Starting the game is blocked while an update is pending, unless an update is
                // already running.
                if (CanStartGame && (Status != UpdaterStatus.Updating))
                {
                    CanStartGame = false;
                }
            }
            else
            {
                // With nothing to update, the current status is raised again unchanged and the
                // game is marked startable.
                OnStatusChanged(Status, SubStatus, false);
                CanStartGame = true;
            }

            return Task.FromResult(isExistVersionInfoFile);
        }

        /// <summary>
        /// Refreshes the cached local values from the INI file, treating empty keys as 0, and
        /// recomputes the version gap and total language level.
        /// </summary>
        private void InitializeVersionInfos()
        {
            string verisonInfoFile = Path.Combine(InstallPath, $"VersionInfo_{Game.GameId}.ini");
            _LocalLevel = (IniHelper.ReadIniFile("VersionInfo", "LocalLevel", verisonInfoFile) == string.Empty)
                              ? 0
                              : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "LocalLevel", verisonInfoFile));
            _LocalGlobalVersion = (IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", verisonInfoFile) == string.Empty)
                                      ? 0
                                      : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", verisonInfoFile));
            _GlobalVersionCount = _RemoteGlobalVersion - _LocalGlobalVersion;
            _DownloadIndex = (IniHelper.ReadIniFile("VersionInfo", "DownloadIndex", verisonInfoFile) == string.Empty) ? 0 : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "DownloadIndex", verisonInfoFile));
            // A missing attribute map or "total" entry converts to 0.
            _TotalLevel = Convert.ToInt32(Game.MapAttribute[GameInfoKind.InGameLangPackUseFlag]?.FirstOrDefault(x => x.Key == "total").Value);
        }

        /// <summary>
        /// Reports whether the installed language package differs from the selected language. It
        /// also sets NeedsLanguagePackageUpdate, which UpdateGameAsync reads.
        /// </summary>
        public override bool NeedsLanguagePackageUpdateAsync()
        {
            // Local-check mode never asks for a language update.
            if (_Updater?.Mode == UpdateMode.CheckedWithLocal)
            {
                return false;
            }

            if (Game.MapInfo[GameInfoKind.LanguagePackageFilesHash] == null)
            {
                return false;
            }

            string versionInfoFilePath = Path.Combine(InstallPath, $"VersionInfo_{Game.GameId}.ini");
            string curLanguagePack = (IniHelper.ReadIniFile("VersionInfo", "LanguagePackage", versionInfoFilePath) == string.Empty)
                                        ? null
                                        : IniHelper.ReadIniFile("VersionInfo", "LanguagePackage", versionInfoFilePath);


            // An empty stored package counts as a mismatch; in either case status moves to
            // Updating and the flag is set before returning true.
            if (curLanguagePack == null || Game.SelectedLanguage.Code != curLanguagePack)
            {
                OnStatusChanged(UpdaterStatus.Updating, UpdaterSubStatus.None, false);
                return (NeedsLanguagePackageUpdate = true);
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}

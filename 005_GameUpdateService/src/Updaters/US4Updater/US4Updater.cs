/*
 * Chooses an update mode for a game and hands the work to a mode-specific updater from
 * US4UpdaterFactory, forwarding its events to this object's listeners. UpdateInitialize checks the
 * arguments and compares the hash of the local file info map with the remote one. It then picks
 * the mode from the repository rule, version counts, download index and language package state.
 * When the delegate completes, the mode is chosen again: a further separate update starts a new
 * delegate, and anything else completes the whole update. Stop, Pause and Resume act only once a
 * delegate exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using GameUpdateService.Updaters.US4Updater.US4UpdateMode;
using AldeNo;
// ReSharper disable InconsistentNaming

namespace GameUpdateService.Updaters.US4Updater
{
    public class US4Updater : US4UpdateBase
    {
        /// <summary>
        /// True only when both local files exist and the local map's hash matches the remote one,
        /// ignoring case.
        /// </summary>
        private bool _IsSameFileInfoMapHash;

        /// <summary>
        /// Stays null until a mode other than None is chosen.
        /// </summary>
        private IUS4Updater _Updater = null;
        #region Interface

        public override void Init(GameInfo game, string installPath, LanguagePackageUpdateFiles exclusionList)
        {
            base.Init(game, installPath, exclusionList);
        }

        /// <summary>
        /// Returns before initialization finishes; outcomes arrive through events.
        /// </summary>
        public override void Start()
        {
            StartUpdate();
        }

        public override void Stop()
        {
            _Updater?.Stop();
        }

        public override void Pause()
        {
            _Updater?.Pause();
        }

        public override void Resume()
        {
            _Updater?.Resume();
        }

        #endregion


        private async void StartUpdate()
        {
            var success = await UpdateInitialize();
            if (!success) return;


            Logger.Instance.Info($"StartUpdate : _UpdateMode = {Mode}");


            // When there is nothing to update, completion is raised directly and no delegate is
            // created.
            if (Mode == UpdateMode.None)
            {
                OnUpdateComplete();
            }
            else
            {
                // Each start creates a new delegate and subscribes to its events.
                _Updater = US4UpdaterFactory.Creator(Mode);
                _Updater.Init(_Game, _InstallPath, _LanguagePackageUpdateFiles);
                EventRegister();
                _Updater.Start();
            }
        }

        private void EventRegister()
        {
            _Updater.UpdateStart += OnUpdateStart;
            _Updater.UpdatePrepare += OnUpdatePrepare;
            _Updater.UpdateProgress += OnUpdateProgress;
            _Updater.UpdateError += OnUpdateError;
            _Updater.UpdateStop += OnUpdateStop;

            _Updater.RecoverCheck += OnRecoverCheckEvent;
            _Updater.RecoverCheckProgress += OnRecoverCheckProgressEvent;
            _Updater.RecoverStart += OnRecoverStartEvent;
            _Updater.RecoverProgress += OnRecoverProgressEvent;
            _Updater.RecoverEnd += OnRecoverEndEvent;

            // After each delegate finishes, the mode is chosen again; separate updates repeat
            // until another mode is chosen, and otherwise the outer completion fires.
            _Updater.UpdateComplete += async () =>
            {
                await UpdateInitialize();

                if (Mode == UpdateMode.SeparateUpdate)
                {
                    StartUpdate();
                }
                else
                {
                    OnUpdateComplete();
                }
            };

            _Updater.UpdateStatusEvent += OnUpdateStatusEvent;

            _Updater.UpdateCommonEvent += OnUpdateCommonEvent;
        }

        private async Task<bool> UpdateInitialize()
        {
            // A missing game or install path raises InvalidArgument and stops before any download.
            if (_Game == null || string.IsNullOrEmpty(_InstallPath))
            {
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.InvalidArgument));
                return false;
            }

            InitializeVersionInfos();

            string localVersionInfoPath = Path.Combine(_InstallPath, $"VersionInfo_{_Game.GameId}.ini");
            string localFileInfoPath = Path.Combine(_InstallPath, $"FileInfoMap_{_Game.GameId}.dat");

            // This temporary path is handed to the hash request, which keeps it apart from the
            // local map.
            string remoteFileInfoPath = Path.Combine(_InstallPath, $"FileInfoMap_Temp_{_Game.GameId}.dat");

            bool existVersionInfoFileInfoMap = File.Exists(localFileInfoPath) && File.Exists(localVersionInfoPath);


            // The URL uses LocalGlobalVersion, so the comparison is against the server's map for
            // the installed version.
            string url =
            $"http://{_Game.RepositoryUrl}/{_Game.GameId}/{LocalGlobalVersion}/Patch/";

            string fileInfoMapRemote =
                $"{url}FileInfoMap_{_Game.GameId}_{LocalGlobalVersion}.dat.zip";

            var cnt = new CancellationTokenSource();
            var webRequester = new HttpWebRequester();


            var hashFileInfoMapRemote = await webRequester.GetHashValueFileByHttpWebRequest(cnt.Token,
                fileInfoMapRemote,
                remoteFileInfoPath ?? string.Empty);

            if (hashFileInfoMapRemote == null)
            {
                _IsSameFileInfoMapHash = false;
            }



            if (!existVersionInfoFileInfoMap)
            {
                _IsSameFileInfoMapHash = false;
            }
            else
            {
                _IsSameFileInfoMapHash = String.Equals(FilePatchHelper.MakeFileHash(localFileInfoPath),
                    hashFileInfoMapRemote, StringComparison.OrdinalIgnoreCase);
            }

            // The "use" value of the RepositoryRule attribute; a level update needs it to be "on".
            string rule =
                _Game.MapAttribute[GameInfoKind.RepositoryRule]?.FirstOrDefault(x => x.Key == "use").Value;
            // Checks run in priority order. First comes level update, then direct update when the
            // map differs or is missing and versions are pending. Next is sequential update when
            // the maps match, the game allows it and the pending count is within the threshold.
            // After that come separate update, language package, and direct update while any
            // remote version exists; otherwise the mode is None. For example, matching maps,
            // MultiVersionUpdateMode 1, a threshold of 5 and 3 pending versions give
            // SequentialUpdate.
            if (rule == "on" && _TotalLevel > _LocalLevel)
            {
                Mode = UpdateMode.LevelUpdate;
            }
            else if ((!_IsSameFileInfoMapHash || !existVersionInfoFileInfoMap) && _GlobalVersionCount > 0)
            {
                Mode = UpdateMode.DirectUpdate;
            }
            else if (_IsSameFileInfoMapHash && existVersionInfoFileInfoMap &&
                     _Game.MultiVersionUpdateMode == 1 &&
                     _GlobalVersionCount <= _Game.SequentialUpdateThreshold && _GlobalVersionCount > 0)
            {
                Mode = UpdateMode.SequentialUpdate;
            }
            else if (_Game.DownloadIndex > _DownloadIndex)
            {
                Mode = UpdateMode.SeparateUpdate;
            }
            else if (_NeedsLanguagePackageUpdate)
            {
                Mode = UpdateMode.LanguagePackageUpdate;
            }
            else if (_RemoteGlobalVersion > 0)
            {
                Mode = UpdateMode.DirectUpdate;
            }
            else
            {
                Mode = UpdateMode.None;
            }

            return true;
        }
    }
}

/*
 * Runs a level-by-level update on top of the direct updater. Files are grouped by level in the
 * patch's UpdateInfoMap and handled in ascending level order, and the level reached is written to
 * the VersionInfo ini. StartUpdateAsync loads LocalLevel before the base run begins.
 * CalcTotalDownloadSize splits the download into a full size and a level-1 size, and
 * DownloadUpdateFilesAsync uses both for the opening progress figure and to decide when to save
 * the file info map. On completion both level keys are set to the total level.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using AldeNo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FileInfo = Fenberia.Data.Models.Update.FileInfo;

namespace GameUpdateService.Updaters.US4Updater
{
    internal class US4LevelUpdate : US4DirectUpdate
    {
        /// <summary>
        /// Sum of patch sizes of files whose FileLevel is 1. It is compared with
        /// _CurrentDownloadSize to tell when downloading has moved past the first level.
        /// </summary>
        private long _FirstLevelSize;
        protected override async Task StartUpdateAsync()
        {
            var patchInfoPath = Path.Combine(_InstallPath, $"VersionInfo_{_Game.GameId}.ini");

            // A missing or empty LocalLevel key counts as 0. Level 1 with a local level of 0 is
            // the case that triggers the repair pass in DownloadUpdateFilesAsync.
            _LocalLevel = IniHelper.ReadIniFile("VersionInfo", "LocalLevel", patchInfoPath) == string.Empty ? 0 : Convert.ToInt32(IniHelper.ReadIniFile("VersionInfo", "LocalLevel", patchInfoPath));

            RecoverCheckingPercentage = 0;

            await base.StartUpdateAsync();
        }

        protected override async Task<bool> AfterUpdateCycleAsync()
        {
            return true;
        }

        protected override void CalcTotalDownloadSize()
        {
            // Sizes come from NewPatchInfoMap under the same key as NewFileInfoMap, so files with
            // no patch entry add nothing. _DownloadTotalSize is added to here and not reset, while
            // _FirstLevelSize starts again from zero.
            List<KeyValuePair<string, FileInfo>> fileList = _PatchInfo.NewFileInfoMap.GetList();

            _FirstLevelSize = 0;

            foreach (var updatedNewFile in fileList)
            {
                if (_PatchInfo.NewPatchInfoMap.Find(updatedNewFile.Key, out PatchInfo pInfo) == FileInfoMapError.None)
                {
                    _DownloadTotalSize += pInfo.FileSize;

                    if (Convert.ToInt32(updatedNewFile.Value.FileLevel) == 1)
                    {
                        _FirstLevelSize += pInfo.FileSize;
                    }
                }
            }
        }

        protected override void OnEqualFileDetected(PatchInfo patchInfo)
        {
            // A file that already matches is counted as downloaded, so it still contributes to
            // progress.
            _CurrentDownloadSize += patchInfo.FileSize;
        }

        protected override bool ShouldUpdate(FileInfo fInfo)
        {
            if (_LocalLevel >= fInfo.FileLevel)
            {
                return true;
            }
            return base.ShouldUpdate(fInfo);
        }

        protected override async Task<bool> DownloadUpdateFilesAsync(string localPatchFolderPath)
        {
            try
            {
                if (_PatchInfo != null)
                {
                    var sortedUpdateInfoMap = _PatchInfo.UpdateInfoMap.OrderBy(x => x.Key);

                    if (_DownloadTotalSize == 0)
                    {
                        OnUpdateCommonEvent(new CommonEventArgs { GameId = _Game.GameId, What = CommonParameterType.Progress, Params = new object[] { false, 0 } });
                    }
                    else
                    {
                        // The first level's share is scaled to 80. For example, 200 MB of level-1
                        // files in a 1000 MB total gives 0.2 * 80 = 16, which is truncated before
                        // it is sent. A zero total instead sends false with 0, which also avoids
                        // dividing by zero.
                        double ratio = (double)_FirstLevelSize / (double)_DownloadTotalSize * 80;
                        OnUpdateCommonEvent(new CommonEventArgs { GameId = _Game.GameId, What = CommonParameterType.Progress, Params = new object[] { true, Math.Truncate(ratio) } });
                    }

                    foreach (var updateInfo in sortedUpdateInfoMap)
                    {
                        if (_CancellationTokenSource.IsCancellationRequested)
                        {
                            return false;
                        }

                        if (updateInfo.Value.Any())
                        {
                            // UpdateVersionInfoFile reloads the ini after writing. Because of
                            // that, _LocalLevel follows the file after every write in this loop.
                            if (updateInfo.Key != _LocalLevel)
                            {
                                if (!UpdateVersionInfoFile(new VersionInfoProperties { DownloadLevel = updateInfo.Key.ToString() }))
                                {
                                    return false;
                                }
                            }

                            // Saving the file info map is held back while only level-1 data is in
                            // progress. It happens for any level above 1, or once the downloaded
                            // byte count has passed the first level's size.
                            if (updateInfo.Key > 1 || _CurrentDownloadSize > _FirstLevelSize)
                            {
                                CopyFileInfoMap(_RemoteGlobalVersion);
                                OnUpdateCommonEvent(new CommonEventArgs { What = CommonParameterType.SaveFileInfoMap });
                            }

                            if (_LocalLevel >= _TotalLevel || updateInfo.Key > _LocalLevel)
                            {
                                await ParallelDownload(localPatchFolderPath, updateInfo.Value);

                                // 리페어 처리
                                if (updateInfo.Key == 1 && _LocalLevel == 0)
                                {
                                    // The size counters are captured before the repair and
                                    // restored after it. This way the figures sent through
                                    // OnUpdatePrepare are the ones from before the repair,
                                    // whatever the repair does to them.
                                    var dlSize = _CurrentDownloadSize;
                                    var totalSize = _DownloadTotalSize;

                                    if (!await ExecuteRepairProcess())
                                    {
                                        return false;
                                    }

                                    _DownloadTotalSize = totalSize;
                                    _CurrentDownloadSize = dlSize;
                                    OnUpdatePrepare(_DownloadTotalSize);
                                    OnUpdateCommonEvent(new CommonEventArgs { What = CommonParameterType.SaveFileInfoMap });
                                    Logger.Instance.Debug($"TOTAL : {_DownloadTotalSize}, FIRST : {_FirstLevelSize}");
                                }

                                if (_CancellationTokenSource.IsCancellationRequested)
                                {
                                    return false;
                                }

                                // LocalLevel moves to this level only after its download, and its
                                // repair for level 1, finished without cancellation. The reload
                                // that follows raises _LocalLevel for the next iteration's checks.
                                if (!UpdateVersionInfoFile(new VersionInfoProperties { LocalLevel = updateInfo.Key.ToString() }))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (OperationCanceledException e)
            {
                Logger.Instance.Error(e);
                return false;
            }
            catch (Exception e)
            {
                // Other failures raise error 18 through OnUpdateError, which also calls Stop.
                // Cancellation only logs and returns false.
                Logger.Instance.Error(e);
                OnUpdateError(this, new UpdateErrorData(18, "DU", e));
                return false;
            }
        }

        protected override void OnUpdateComplete()
        {
            UpdateVersionInfoFile(new VersionInfoProperties { LocalLevel = _TotalLevel.ToString(), DownloadLevel = _TotalLevel.ToString() });
            base.OnUpdateComplete();
        }
    }
}

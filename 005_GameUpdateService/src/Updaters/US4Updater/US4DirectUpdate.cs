/*
 * Performs a one-step patch straight to the remote global version by overriding hooks of the US4
 * update mode. StartUpdateAsync pins the version count to 1 and sets the local version one below
 * the remote version before the base update runs. ParseFileInfoMapAsync downloads, unzips and
 * hides the file info map and patch info map for the next version in a $Patch$ working folder,
 * then reads the file info map. MakePatchInfoAsync calls LoadPatchFileInfo and then
 * MakeUpdatePatchFileList, which groups the files to patch by update level while reporting
 * preparation progress. OnUpdateComplete records the new version and deletes the working folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GameUpdateService.Updaters.US4Updater.US4UpdateMode;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models.Update;
using AldeNo;

namespace GameUpdateService.Updaters.US4Updater
{
    internal class US4DirectUpdate : US4UpdateMode.US4UpdateModeBase
    {
        protected override async Task StartUpdateAsync()
        {
            // For a remote version of 57, LocalGlobalVersion becomes 56, so exactly one version
            // step separates them.
            _GlobalVersionCount = 1;
            LocalGlobalVersion = _RemoteGlobalVersion - 1;
            await base.StartUpdateAsync();
        }

        protected override async Task<bool> MakePatchInfoAsync(int versionIndex, System.Threading.CancellationToken token)
        {
            // When LoadPatchFileInfo fails, nothing is built and the method returns false.
            if (LoadPatchFileInfo(versionIndex) == false)
            {
                return false;
            }
            try
            { 
                return await MakeUpdatePatchFileList(_PatchInfo, token);
            }
            catch (OperationCanceledException ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        protected async Task<bool> MakeUpdatePatchFileList(UpdateInfo patchInfo, System.Threading.CancellationToken token)
        {
            // The array and the loop are both sized 1, so a single thread-pool task drains the
            // queue and files are handled one at a time.
            var jobs = new Task[1];
            var newFileInfoList = patchInfo.NewFileInfoMap.GetList();
            try
            {
                // A null list ends with false and no progress events.
                if (newFileInfoList == null)
                {
                    return false;
                }

                // The total size is summed once and sent with every progress event.
                var checkTotalSize = newFileInfoList.Sum(x => x.Value.FileSize);
                var fileInfoQueue = new ConcurrentQueue<KeyValuePair<string, FileInfo>>(newFileInfoList);
                var locker = new object();

                for (var i = 0; i < 1; i++)
                {
                    jobs[i] = Task.Run(() =>
                    {
                        // The loop ends when the queue is empty or TryDequeue fails; a cancelled
                        // token throws out of the task.
                        while (0 < fileInfoQueue.Count)
                        {
                            if (token.IsCancellationRequested)
                            {
                                token.ThrowIfCancellationRequested();
                            }

                            if (fileInfoQueue.TryDequeue(out var item) == false)
                            {
                                break;
                            }

                            // Files listed in the language package's ExcludingFiles are skipped
                            // while a language package update is pending.
                            var clientInfo = item.Value;
                            //do not patch language package
                            if (_NeedsLanguagePackageUpdate && _LanguagePackageUpdateFiles != null && 
                                _LanguagePackageUpdateFiles.ExcludingFiles.Exists(clientInfo.FileName))
                            {
                                continue;
                            }

                            // Level 0 is treated as level 1, so 0 goes to 1 and 3 stays 3.
                            var updateLevel = clientInfo.FileLevel == 0 ? 1 : clientInfo.FileLevel;
                            var shouldAddPatchData = true;

                            // A missing patch entry raises an "MF_" error;
                            // ThrowIfCancellationRequested throws only if the token is already
                            // cancelled, otherwise the file is processed further.
                            if (patchInfo.NewPatchInfoMap.Find(clientInfo.FileName, out var patchFileInfo)
                                != FileInfoMapError.NoError)
                            {
                                this.OnUpdateError(this, new UpdateErrorData((int)UpdateErrorType.UnknownArgument,
                                                                             $"MF_{clientInfo.FileName}"));
                                token.ThrowIfCancellationRequested();
                            }

                            // The count is read after the dequeue, so the current file counts as
                            // done: 200 files with 50 left and PreparationPercentage 30 gives
                            // 150/200*30 = 22.5, sent as 22.
                            var prepareProgress = (Convert.ToDouble(newFileInfoList.Count - fileInfoQueue.Count)
                                                   / Convert.ToDouble(newFileInfoList.Count))
                                                  * PreparationPercentage;

                            this.OnUpdateCommonEvent(new CommonEventArgs
                            {
                                What = CommonParameterType.PreparationProgress,
                                Params = new object[]
                                {
                                    (float) Math.Truncate(prepareProgress),
                                    (double) checkTotalSize,
                                    (double) clientInfo.FileSize
                                }
                            });

                            // When ShouldUpdate returns true, the file is left out of
                            // UpdateInfoMap and only the OnEqualFileDetected hook sees its patch
                            // entry.
                            if (ShouldUpdate(clientInfo))
                            {
                                shouldAddPatchData = false;
                                OnEqualFileDetected(patchFileInfo);
                            }

                            if (shouldAddPatchData)
                            {
                                // The lock guards the check-then-add of the list for this level.
                                lock (locker)
                                {
                                    if (!patchInfo.UpdateInfoMap.ContainsKey(updateLevel))
                                    {
                                        patchInfo.UpdateInfoMap.Add(updateLevel,
                                                                    new List<UpdateFileInfo>());
                                    }
                                }

                                // Each entry pairs the client and patch records with the
                                // repository address, game id and the new global version from
                                // _PatchInfo.
                                var updateFile = new UpdateFileInfo(clientInfo, patchFileInfo, UpdateFileType.Normal,
                                                                    _RepositoryAddress,
                                                                    _Game.GameId, _PatchInfo.NewGlobalVersion);
                                patchInfo.UpdateInfoMap[updateLevel].Add(updateFile);
                            }
                        }
                    });
                }
            }
            catch (OperationCanceledException ex)
            {
                Logger.Instance.Error(ex);
                OnUpdateStop();
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                Stop();
                return false;
            }
            
            // Returns true once the worker task has drained the queue.
            await Task.WhenAll(jobs);
            return true;
        }

        /// <summary>
        /// Hook for subclasses; this class does nothing with the entry.
        /// </summary>
        protected virtual void OnEqualFileDetected(PatchInfo patchInfo)
        {
        }

        
        protected override async Task<bool> ParseFileInfoMapAsync(int oldGlobalVersion)
        {
            var version = oldGlobalVersion + 1;
            var url = $"http://{_RepositoryAddress}/{_Game.GameId}/{version}/Patch/";
            var fileInfoMapUrl = $"{url}FileInfoMap_{_Game.GameId}_{version}.dat.zip";
            var workingPath = $@"{_InstallPath}/$Patch$/{version}/";
            var remoteFileInfoMapName = $"{workingPath}FileInfoMap_{_Game.GameId}_{version}.dat";
            
            var patchUrl = $"{url}PatchFileInfo_{_Game.GameId}_{version}.dat.zip";
            var remotePatchInfoMapName = $"{workingPath}PatchFileInfo_{_Game.GameId}_{version}.dat";
                
            if (await DownloadMapFileAsync(fileInfoMapUrl, $"{remoteFileInfoMapName}.zip") == false)
            {
                return false;
            }

            // The extracted file is marked Hidden below, so an existing copy is set back to Normal
            // before it is written again.
            if (System.IO.File.Exists(remoteFileInfoMapName))
            {
                System.IO.File.SetAttributes(remoteFileInfoMapName,
                                             System.IO.FileAttributes.Normal);
            }

            await Task.Run(() =>
            {
                DeCompressFiles($"{remoteFileInfoMapName}.zip", remoteFileInfoMapName, true);
            });

            System.IO.File.SetAttributes(remoteFileInfoMapName,
                                                System.IO.FileAttributes.Hidden);
            
            // Cancellation is checked after each map is in place, and the method returns false
            // without raising an error.
            if (_CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }
            
            if (await DownloadMapFileAsync(patchUrl, $"{remotePatchInfoMapName}.zip") == false)
            {
                return false;
            }
            if (System.IO.File.Exists(remotePatchInfoMapName))
            {
                System.IO.File.SetAttributes(remotePatchInfoMapName,
                                             System.IO.FileAttributes.Normal);
            }


            await Task.Run(() =>
            {
                DeCompressFiles($"{remotePatchInfoMapName}.zip", remotePatchInfoMapName, true);
            });

            System.IO.File.SetAttributes(remotePatchInfoMapName,
                                                System.IO.FileAttributes.Hidden);
            
            if (_CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }


            // Only the file info map is read here; a failed read reports EmptyFile with an "ER_"
            // tag and the path.
            if (await _FileInfoData.ReadFileInfoMap(string.Empty, 
                                                        remoteFileInfoMapName) == false)
            {
                this.OnUpdateError(this,
                                   new UpdateErrorData((int)UpdateErrorType.EmptyFile,
                                                       $"ER_{remoteFileInfoMapName}"));
                return false;
            }
            
            return true;
        }

        protected override void OnUpdateComplete()
        {
            // The map is copied and the version info written with DownloadIndex "0" and the
            // language package locale, or empty when none is set; then the $Patch$ folder is
            // removed before the base completion runs.
            CopyFileInfoMap(_RemoteGlobalVersion);
            UpdateVersionInfoFile(new VersionInfoProperties
            {
                GlobalVersion = _RemoteGlobalVersion.ToString(),
                DownloadIndex = "0",
                LanguagePackage = _LanguagePackageUpdateFiles?.IncludingFile.Locale == null ? string.Empty :  _LanguagePackageUpdateFiles?.IncludingFile.Locale
            });
            DirectoryHelper.DeleteDirectory(_InstallPath + "/$Patch$");
            base.OnUpdateComplete();
        }
    }
}

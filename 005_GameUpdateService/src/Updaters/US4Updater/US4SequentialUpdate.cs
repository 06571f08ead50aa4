/*
 * Prepares an update that steps from one global version to the next. ParseFileInfoMapAsync
 * downloads the old and new FileInfoMap files and the new PatchFileInfo into a $Patch$ staging
 * folder under the install path, unpacks them and loads both maps into _FileInfoData.
 * MakePatchInfoAsync then loads patch info for a version, drops removed files and, on a background
 * task, fills the level-1 list of UpdateInfoMap with Add and Patch entries while reporting
 * preparation progress. OnUpdateComplete copies the remote file info map, records the new global
 * version, resets DownloadIndex and deletes the staging folder.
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
using System.Threading;
using System.Threading.Tasks;
using FileInfo = Fenberia.Data.Models.Update.FileInfo;

namespace GameUpdateService.Updaters.US4Updater
{
    internal class US4SequentialUpdate : US4UpdateMode.US4UpdateModeBase
    {
        protected override async Task StartUpdateAsync()
        {
            await base.StartUpdateAsync();
        }

        /// <summary>
        /// PatchInfo 생성
        /// </summary>
        /// <param name="versionIndex">GlobalVersion</param>
        protected override async Task<bool> MakePatchInfoAsync(int versionIndex, System.Threading.CancellationToken token)
        {
            // Set inside the background task and read after the await, so it carries
            // MakeUpdatePatchFileList's outcome back to the caller.
            bool result = true;

            if (!LoadPatchFileInfo(versionIndex))
            {
                return false;
            }

            // Removal runs before the list is built, both off the calling thread. The token is
            // passed through so that a cancel surfaces inside the list-building loop.
            await Task.Factory.StartNew(() =>
            {
                // PatchFileInfo 리무브
                MakeRemovedPatchInfo(_PatchInfo);

                // PatchFileInfo 변경
                result = MakeUpdatePatchFileList(_PatchInfo, token);
            });

            return result;
        }

        private bool MakeUpdatePatchFileList(UpdateInfo patchInfo, CancellationToken token)
        {
            try
            {
                // gvGap is how many global versions this patch jumps from the installed one.
                // Skipping entries through ShouldUpdate is allowed only when the gap is exactly 1.
                int gvGap = patchInfo.NewGlobalVersion - LocalGlobalVersion;

                PatchInfoMap newPatchInfoMap = patchInfo?.NewPatchInfoMap;

                if (newPatchInfoMap == null)
                {
                    return false;
                }

                int i = 0;

                List<KeyValuePair<string, PatchInfo>> newFileList = newPatchInfoMap.GetList();

                // Each global version step owns an equal share of the preparation range, and
                // _currentPercentage is the part already covered by earlier steps. Example: local
                // 10 and remote 14 give a count of 4; for a patch to 12, 14 - 12 + 1 = 3. The
                // offset is then (4 - 3) / 4 = 0.25 of PreparationPercentage, and this step's
                // files add another 0.25 of it.
                double _localPercentage = 1.0 / (double)_GlobalVersionCount;

                double _currentPercentage = (double)(_GlobalVersionCount - (_RemoteGlobalVersion - patchInfo.NewGlobalVersion + 1)) / (double)_GlobalVersionCount * PreparationPercentage;

                while (i < newFileList.Count)
                {
                    if (token.IsCancellationRequested)
                    {
                        // The throw lands in the OperationCanceledException handler below, which
                        // calls OnUpdateStop and returns false.
                        token.ThrowIfCancellationRequested();
                    }

                    PatchInfo patchInfoItem = newFileList[i].Value;

                    // During a language package update, files named in ExcludingFiles are skipped
                    // before progress is reported or any entry is added.
                    if (_NeedsLanguagePackageUpdate && _LanguagePackageUpdateFiles != null)
                    {
                        var isWrongFile = _LanguagePackageUpdateFiles.ExcludingFiles.Exists(patchInfoItem.FileName);

                        if (isWrongFile)
                        {
                            i++;
                            continue;
                        }
                    }

                    // Progress is reported once per file. It is truncated and sent as a float.
                    double _Percent = ((Convert.ToDouble(i) + 1) / Convert.ToDouble(newFileList.Count)) * PreparationPercentage * _localPercentage + _currentPercentage;
                    OnUpdateCommonEvent(new CommonEventArgs
                    {
                        What = CommonParameterType.Preparation,
                        Params = new object[] { (float)Math.Truncate(_Percent) }
                    });

                    if (patchInfoItem.UpdateType == UpdateFileLevel.Add)
                    {
                        string key = newFileList[i].Key;

                        // An Add entry needs a FileInfo under the same key. A missing one raises
                        // error 11 with an MS_ prefix, which stops the update, and building ends.
                        if (patchInfo.NewFileInfoMap.Find(key, out FileInfo fileInfo) != FileInfoMapError.None)
                        {
                            OnUpdateError(this, new UpdateErrorData(11, $"MS_{key}"));
                            return false;
                        }

                        //현재 버전과 다음 버전이 같은 경우 (1버전 차이) && 다운 받을 파일리스트에 파일이 "있는" 경우 -> NEXT
                        if (gvGap == 1 && ShouldUpdate(fileInfo))
                        {
                            i++;
                            continue;
                        }

                        UpdateFileInfo fInfo = new UpdateFileInfo(fileInfo, patchInfoItem, UpdateFileType.Add, _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion);
                        // Every entry from this builder goes into the level-1 list of
                        // UpdateInfoMap.
                        patchInfo.UpdateInfoMap[1].Add(fInfo);
                    }
                    else if (patchInfoItem.UpdateType == UpdateFileLevel.Patch)
                    {
                        // A Patch entry uses the PatchInfo found under the key plus .dlt for its
                        // UpdateFileInfo, while its FileInfo is looked up under the plain key. If
                        // either is missing, error 11 is raised with an MF2_ or MF3_ prefix.
                        string key = String.Concat(newFileList[i].Key, ".dlt");

                        if (newPatchInfoMap.Find(key, out PatchInfo newPatchInfo) != FileInfoMapError.None)
                        {
                            OnUpdateError(this, new UpdateErrorData(11, $"MF2_{key}"));
                            return false;
                        }

                        key = newFileList[i].Key;

                        if (patchInfo.NewFileInfoMap.Find(key, out FileInfo fileInfo) != FileInfoMapError.None)
                        {
                            OnUpdateError(this, new UpdateErrorData(11, $"MF3_{key}"));
                            return false;
                        }

                        //현재 버전과 다음 버전이 같은 경우 (1버전 차이) && 다운 받을 파일리스트에 파일이 "있는" 경우 -> NEXT
                        if (gvGap == 1 && ShouldUpdate(fileInfo))
                        {
                            i++;
                            continue;
                        }

                        UpdateFileInfo fInfo = new UpdateFileInfo(fileInfo, newPatchInfo, UpdateFileType.Patch, _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion);
                        patchInfo.UpdateInfoMap[1].Add(fInfo);
                    }
                    // Entries whose UpdateType is neither Add nor Patch are passed over without
                    // being added.
                    i++;
                }
            }
            catch (OperationCanceledException e)
            {
                Logger.Instance.Error(e);
                OnUpdateStop();
                return false;
            }
            catch (Exception e)
            {
                // Unlike cancellation, which calls OnUpdateStop, other failures call Stop directly
                // without raising an error event. Both paths return false.
                Logger.Instance.Error(e);
                Stop();
                return false;
            }
            return true;
        }

        protected override async Task<bool> ParseFileInfoMapAsync(int oldGlobalVersion)
        {
            // Only a single step is fetched. The old map comes from oldGlobalVersion's Patch
            // folder and both new files come from oldGlobalVersion + 1, and all three are stored
            // under $Patch$/<new version>/.
            int newGlobalVersion = oldGlobalVersion + 1;

            var fileUrl = $@"http://{_RepositoryAddress}/{_Game.GameId}/{oldGlobalVersion}/Patch/";
            var newFileUrl = $@"http://{_RepositoryAddress}/{_Game.GameId}/{newGlobalVersion}/Patch/";
            var fileInfoMapUrl = $"{fileUrl}FileInfoMap_{_Game.GameId}_{oldGlobalVersion}.dat.zip";
            var newFileInfoMapUrl = $"{newFileUrl}FileInfoMap_{_Game.GameId}_{newGlobalVersion}.dat.zip";
            var remoteFilePath = $@"{_InstallPath}/$Patch$/{newGlobalVersion}/";
            var remoteOldFileInfoMapName = $@"{remoteFilePath}FileInfoMap_{_Game.GameId}_{oldGlobalVersion}.dat";
            var remoteFileInfoMapName = $@"{remoteFilePath}FileInfoMap_{_Game.GameId}_{newGlobalVersion}.dat";
            var patchFileInfoMapUrl = $"{newFileUrl}PatchFileInfo_{_Game.GameId}_{newGlobalVersion}.dat.zip";
            var remotePatchInfoMapName = $@"{remoteFilePath}PatchFileInfo_{_Game.GameId}_{newGlobalVersion}.dat";

            if (!await DownloadMapFileAsync(fileInfoMapUrl, $"{remoteOldFileInfoMapName}.zip"))
            {
                return false;
            }

            // A copy extracted earlier is hidden. Its attributes are reset to Normal before
            // extraction writes over it, and the new file is hidden again afterwards.
            if (File.Exists(remoteOldFileInfoMapName))
            {
                File.SetAttributes(remoteOldFileInfoMapName, FileAttributes.Normal);
            }

            await Task.Run(() =>
            {
                DeCompressFiles($"{remoteOldFileInfoMapName}.zip", remoteOldFileInfoMapName, true);
            });

            File.SetAttributes(remoteOldFileInfoMapName, FileAttributes.Hidden);

            // Cancellation is checked after each of the three downloads, so a stop ends the
            // sequence before the next file is fetched.
            if (_CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            if (!await DownloadMapFileAsync(newFileInfoMapUrl, $"{remoteFileInfoMapName}.zip"))
            {
                return false;
            }

            if (File.Exists(remoteFileInfoMapName))
            {
                File.SetAttributes(remoteFileInfoMapName, FileAttributes.Normal);
            }

            await Task.Run(() =>
            {
                DeCompressFiles($"{remoteFileInfoMapName}.zip", remoteFileInfoMapName, true);
            });

            File.SetAttributes(remoteFileInfoMapName, FileAttributes.Hidden);

            if (_CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            if (!await DownloadMapFileAsync(patchFileInfoMapUrl, $"{remotePatchInfoMapName}.zip"))
            {
                return false;
            }

            if (File.Exists(remotePatchInfoMapName))
            {
                File.SetAttributes(remotePatchInfoMapName, FileAttributes.Normal);
            }

            await Task.Run(() =>
            {
                DeCompressFiles($"{remotePatchInfoMapName}.zip", remotePatchInfoMapName, true);
            });

            File.SetAttributes(remotePatchInfoMapName, FileAttributes.Hidden);

            if (_CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            // Both maps must load into _FileInfoData. A failure raises error 23 naming the new
            // map, and through OnUpdateError this also stops the updater.
            if (!await _FileInfoData.ReadFileInfoMap($"{remoteOldFileInfoMapName}", $"{remoteFileInfoMapName}"))
            {
                OnUpdateError(this, new UpdateErrorData(23, $"ER_{remoteFileInfoMapName}"));
                return false;
            }

            return true;
        }

        protected override void OnUpdateComplete()
        {
            // The file info map is copied and GlobalVersion written before the staging folder is
            // deleted. DownloadIndex returns to 0, and the ini write reloads every version field.
            CopyFileInfoMap(_RemoteGlobalVersion);
            UpdateVersionInfoFile(new VersionInfoProperties { GlobalVersion = _RemoteGlobalVersion.ToString(), DownloadIndex = "0" });

            DirectoryHelper.DeleteDirectory(_InstallPath + "/$Patch$");

            base.OnUpdateComplete();
        }
    }
}

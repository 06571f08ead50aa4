/*
 * Runs a separate update step for the game's forward version. It downloads and unpacks the patch
 * file info map, then picks the first DownloadIndex patch files of levels 3 and 5, expanding split
 * files into their parts. It downloads those files into the version's $Patch$ folder.
 * ExecuteUpdateCycleAsync sets the order: ParseFileInfoMapAsync writes the map, MakePatchInfoAsync
 * reads it and fills _PatchInfo.UpdateInfoMap[1], and DownloadUpdateFilesAsync walks that bucket.
 * Files already on disk with matching size and hash count as progress without a download, and on
 * completion the reached download index is written to the version info file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using AldeNo;

// ReSharper disable InconsistentNaming

namespace GameUpdateService.Updaters.US4Updater.US4UpdateMode
{
    class US4SeparateUpdate : US4UpdateModeBase
    {
        /// <summary>
        /// Adds nothing to the base start.
        /// </summary>
        protected override async Task StartUpdateAsync()
        {
            await base.StartUpdateAsync();
        }

        /// <summary>
        /// There is nothing to do after a cycle, so it always reports success.
        /// </summary>
        protected override async Task<bool> AfterUpdateCycleAsync()
        {
            return true;
        }


        internal override async Task<bool> ExecuteUpdateCycleAsync()
        {
            // The forward version selects both the remote folder and the local $Patch$/{version}/
            // folder.
            var version = (int)_Game.VersionInfoForward.ForwardVersion;
            var downlodPatchPath = $"{_InstallPath}/$Patch$/{version}/";

            if (!(await ParseFileInfoMapAsync(version)))
                return false;

            // MakePatchInfoAsync runs on the thread pool with the shared cancellation token.
            if (!await Task.Run(() => MakePatchInfoAsync(version, _CancellationTokenSource.Token)))
                return false;

            // Total DownloadFileSize over every bucket; OnProgress uses it as the 100% mark.
            var totalSize = _PatchInfo.UpdateInfoMap.Values.SelectMany(x => x).Sum(z => z.DownloadFileSize);
            _DownloadTotalSize = Convert.ToInt64(totalSize);

            OnUpdatePrepare(_DownloadTotalSize);

            if (!await DownloadUpdateFilesAsync(downlodPatchPath))
                return false;

            return true;
        }

        protected override async Task<bool> MakePatchInfoAsync(int versionIndex, CancellationToken token)
        {
            var result = true;

            // This is the same local path that ParseFileInfoMapAsync extracts the map to, so that
            // method must run first.
            string patchFileMapPath = $"{_InstallPath}/$Patch$/{versionIndex}/PatchFileInfo_{_Game.GameId}_{versionIndex}.dat";

            // Starts a fresh UpdateInfo, replacing any earlier one; the old version is taken as
            // one below the given index.
            _PatchInfo = new UpdateInfo() { OldGlobalVersion = versionIndex - 1, NewGlobalVersion = versionIndex, NewPatchInfoMap = new PatchInfoMap() };
            if (_PatchInfo.NewPatchInfoMap.ParseInfoMap(patchFileMapPath) != FileInfoMapError.SUCCESS)
                return false;

            // The task writes result, and it is read only after the await.
            await Task.Factory.StartNew(() =>
            {
                result = MakeUpdatePatchFileList(_PatchInfo, token);
            });

            return result;
        }

        private bool MakeUpdatePatchFileList(UpdateInfo patchInfo, CancellationToken token)
        {
            try
            {
                var nLevelCount = 0;
                // A DownloadIndex of 0 or less leaves the list empty and still returns true.
                var nDownloadIndex = _Game.DownloadIndex;

                if (nDownloadIndex > 0)
                {
                    // Only level 3 and level 5 entries take part, in map order.
                    var allPatchInfo = patchInfo.NewPatchInfoMap.GetList()
                        .FindAll(x => x.Value.UpdateType == UpdateFileLevel.LEVEL_3 || x.Value.UpdateType == UpdateFileLevel.LEVEL_5);
                    var patchFileList = new List<PatchInfo>();
                    foreach (var item in allPatchInfo)
                    {
                        // While a language package update is pending, entries named in its
                        // excluding files are skipped.
                        if (_NeedsLanguagePackageUpdate && _LanguagePackageUpdateFiles is not null &&
                            _LanguagePackageUpdateFiles.ExcludingFiles.Exists(item.Value.FileName)) continue;
                        // A file split into more than one part contributes its child parts instead
                        // of itself, so each part is a separate download.
                        if (item.Value.FileSeparatedCount > 1)
                        {
                            foreach (var childFile in item.Value.ChildFileList)
                            {
                                patchFileList.Add(childFile);
                            }
                        }
                        else
                        {
                            patchFileList.Add(item.Value);
                        }
                    }

                    // nLevel stays 1, so every entry lands in bucket 1, which is the bucket
                    // DownloadUpdateFilesAsync reads.
                    var nLevel = 1;
                    // Takes the first nDownloadIndex entries of the flattened list; for example,
                    // an index of 3 over parts [A1, A2, B] queues all three.
                    while (nLevelCount < nDownloadIndex)
                    {
                        if (token.IsCancellationRequested)
                            token.ThrowIfCancellationRequested();

                        var patchFileInfo = patchFileList[nLevelCount];
                        if (!patchInfo.UpdateInfoMap.ContainsKey(nLevel))
                        {
                            patchInfo.UpdateInfoMap.Add(nLevel, new List<UpdateFileInfo>());
                        }

                        var updateFileInfo = new UpdateFileInfo(null, patchFileInfo,
                            UpdateFileType.Modified, _RepositoryAddress,
                            _Game.GameId, _PatchInfo.NewGlobalVersion);
                        patchInfo.UpdateInfoMap[1].Add(updateFileInfo);
                        nLevelCount++;
                    }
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

            return true;
        }

        protected override async Task<bool> DownloadUpdateFilesAsync(string localPatchFolderPath)
        {
            try
            {
                if (_PatchInfo is not null)
                {
                    foreach (var updatefileInfo in _PatchInfo.UpdateInfoMap[1])
                    {
                        if (_CancellationTokenSource.Token.IsCancellationRequested)
                            _CancellationTokenSource.Token.ThrowIfCancellationRequested();

                        // Each file is placed under {localPatchFolderPath}Patch/ followed by its
                        // destination path.
                        var localFilePath = localPatchFolderPath + "Patch/" + updatefileInfo.DestinationFilePath;
                        // Any destination that resolves outside the Patch folder, such as one
                        // climbing out with "..", is refused and ends the pass with a DownloadFile
                        // error.
                        if (!IsInsideFolder(localPatchFolderPath + "Patch/", localFilePath))
                            throw new InvalidDataException($"Patch file path is outside the patch folder: {updatefileInfo.DestinationFilePath}");

                        // A file already on disk with the expected size and hash adds its whole
                        // length to progress and is not fetched again, so an interrupted run can
                        // resume.
                        if (File.Exists(localFilePath))
                        {
                            var fileInfo = new System.IO.FileInfo(localFilePath);
                            if (fileInfo.Length == updatefileInfo.FileSize &&
                                FilePatchHelper.EqualsFileHash(localFilePath, updatefileInfo.FileHash))
                            {
                                OnProgress(fileInfo.Length);
                                continue;
                            }
                        }

                        // Each downloaded chunk's size is added to progress as it arrives; a
                        // failed download ends the whole pass with false.
                        if (!await DownloadByHttpWebRequester(_CancellationTokenSource.Token, localFilePath,
                                updatefileInfo.DownloadUrl, (downloadSize) =>
                                {
                                    OnProgress(downloadSize);
                                }, true)) return false;
                    }
                }

                return true;
            }
            catch (OperationCanceledException oce)
            {
                // Cancellation is only logged; no error event is raised.
                Logger.Instance.Error(oce);
                return false;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.DownloadFile, "SU", e));
                return false;
            }
        }


        /// <summary>
        /// Both paths are made absolute before comparing. The base gets a trailing separator so a
        /// sibling such as "Patch2" does not count as inside "Patch", and case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            var basePath = Path.GetFullPath(folderPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnProgress(long downloadSize)
        {
            // Interlocked keeps the running total correct if progress is reported from several
            // threads.
            Interlocked.Add(ref _CurrentDownloadSize, downloadSize);
            // For example, 50 of 200 bytes gives 25; a total of 0 reports 0 instead of dividing by
            // zero.
            int percentage = _DownloadTotalSize == 0 ? 0 : (int)Math.Truncate((double)_CurrentDownloadSize / _DownloadTotalSize * 100);
            OnUpdateProgress(percentage, _CurrentDownloadSize);
        }

        protected override void OnUpdateComplete()
        {
            // Stores the game's DownloadIndex as reached and writes it to the version info file
            // before the base completion runs.
            _DownloadIndex = _Game.DownloadIndex;

            UpdateVersionInfoFile(new VersionInfoProperties
            {
                DownloadIndex = _DownloadIndex.ToString(),
            });

            base.OnUpdateComplete();
        }


        protected override async Task<bool> ParseFileInfoMapAsync(int version)
        {
            string url =
            $"http://{_RepositoryAddress}/{_Game.GameId}/{version}/Patch/";
            string localMapPath = $"{_InstallPath}/$Patch$/{version}/";


            // The remote map is a zip, saved next to the local .dat path with ".zip" added.
            string remotePatchInfoMap = $"{url}PatchFileInfo_{_Game.GameId}_{version}.dat.zip";
            string remotePatchInfoMapName =
                $"{localMapPath}PatchFileInfo_{_Game.GameId}_{version}.dat";


            if (!await DownloadMapFileAsync(remotePatchInfoMap, remotePatchInfoMapName + ".zip"))
                return false;

            // Clears attributes left on the extracted map by an earlier run, including the Hidden
            // set below, so that extraction can replace the file.
            if (File.Exists(remotePatchInfoMapName))
            {
                File.SetAttributes(remotePatchInfoMapName, FileAttributes.Normal);
            }

            await Task.Run(() =>
            {
                // Extraction runs off the calling thread.
                DeCompressFiles(remotePatchInfoMapName + ".zip", remotePatchInfoMapName, true);
            });


            File.SetAttributes(remotePatchInfoMapName, FileAttributes.Hidden);
            return true;

        }
    }
}

/*
 * Builds the download list for a language package update. It first loads the patch info through
 * the parent, then walks each entry of the new file info map. A file is queued as an
 * UpdateFileInfo, grouped by file level, when it passes the language filter and ShouldUpdate does
 * not report it as equal. Progress events are raised for each file, and cancellation or any
 * exception ends the walk with false. LoadPatchFileInfo must succeed first, since the walk reads
 * _PatchInfo and its maps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
    class US4LanguagePackageUpdate : US4DirectUpdate
    {
        /// <summary>
        /// Returns false without building anything when LoadPatchFileInfo fails; otherwise it
        /// passes through the result of the list builder.
        /// </summary>
        protected override async Task<bool> MakePatchInfoAsync(int versionIndex, CancellationToken token)
        {
            if (!LoadPatchFileInfo(versionIndex)) { return false; }

            try
            {
                return await MakeUpdatePatchFileList(_PatchInfo, token);
            }
            catch (OperationCanceledException e)
            {
                Logger.Instance.Error(e);
                return false;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                return false;
            }
        }

        protected async Task<bool> MakeUpdatePatchFileList(UpdateInfo patchInfo, CancellationToken token)
        {
            // There is one slot, and the loop below starts exactly one worker, so files are
            // processed one at a time in queue order.
            var taskArray = new Task[1];

            var newFileInfoList = patchInfo.NewFileInfoMap.GetList();

            try
            {
                if (newFileInfoList is null)
                    return false;


                // Sum of all listed file sizes, sent with each progress event as the total amount
                // to check.
                var checkTotalSize = newFileInfoList.Sum(x => x.Value.FileSize);
                // The worker drains this queue, and the count left in it also drives the progress
                // fraction.
                var fileInfoQueue = new ConcurrentQueue<KeyValuePair<string, FileInfo>>(newFileInfoList);
                var lockObject = new object();

                for (var i = 0; i < 1; i++)
                {
                    taskArray[i] = Task.Run(() =>
                    {
                        while (0 < fileInfoQueue.Count)
                        {
                            if (token.IsCancellationRequested)
                                token.ThrowIfCancellationRequested();

                            if (!fileInfoQueue.TryDequeue(out var keyValue))
                                break;
                            var fileInfo = keyValue.Value;

                            // While a language package update is pending and its file list is
                            // present, only files whose name contains IncludingFile.FileName are
                            // kept; if that name is null, every file is skipped.
                            if (_NeedsLanguagePackageUpdate && _LanguagePackageUpdateFiles is not null &&
                                (_LanguagePackageUpdateFiles.IncludingFile.FileName is null ||
                                 !fileInfo.FileName.Contains(_LanguagePackageUpdateFiles.IncludingFile.FileName))) continue;

                            // Level 0 is stored under level 1, so UpdateInfoMap never gets a
                            // bucket 0.
                            var level = fileInfo.FileLevel == 0 ? 1 : fileInfo.FileLevel;
                            var add = true;

                            // A file with no patch entry is reported as FileInfoMapMismatch, with
                            // its name prefixed by "MF_"; the walk stops here only if cancellation
                            // was already requested.
                            if (patchInfo.NewPatchInfoMap.Find(fileInfo.FileName, out var newPatchInfo) != FileInfoMapError.SUCCESS)
                            {
                                OnUpdateError(this,
                                    new UpdateErrorData((int)UpdateErrorCode.FileInfoMapMismatch,
                                        $"MF_{fileInfo.FileName}"));
                                token.ThrowIfCancellationRequested();
                            }

                            // Counted after the dequeue, so 10 files with 6 left give 4/10; with a
                            // PreparationPercentage of 20 that is 8, truncated before sending.
                            var percentage = Convert.ToDouble(newFileInfoList.Count - fileInfoQueue.Count) /
                                             Convert.ToDouble(newFileInfoList.Count) * PreparationPercentage;
                            OnUpdateCommonEvent(new CommonEventArgs
                            {
                                What = CommonParameterType.FileCheckProgress,
                                Params = new object[] {(float)Math.Truncate(percentage), (double)checkTotalSize, (double)fileInfo.FileSize}
                            });

                            // When ShouldUpdate returns true, the file is not queued and
                            // OnEqualFileDetected receives its patch entry instead.
                            if (ShouldUpdate(fileInfo))
                            {
                                add = false;
                                OnEqualFileDetected(newPatchInfo);
                            }

                            if (add)
                            {
                                // The lock covers only the creation of the level bucket.
                                lock (lockObject)
                                {
                                    if (!patchInfo.UpdateInfoMap.ContainsKey(level))
                                    {
                                        patchInfo.UpdateInfoMap.Add(level, new List<UpdateFileInfo>());
                                    }
                                }

                                var updateInfo = new UpdateFileInfo(fileInfo, newPatchInfo,
                                    UpdateFileType.Modified,
                                    _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion);
                                patchInfo.UpdateInfoMap[level].Add(updateInfo);
                            }
                        }
                    });
                }
            }
            catch (OperationCanceledException oce)
            {
                // Cancellation is reported as a stop, other errors call Stop; both return false.
                Logger.Instance.Error(oce);

                OnUpdateStop();
                return false;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);

                Stop();
                return false;
            }

            // Waits for the worker; an exception it threw propagates from here to the handlers in
            // MakePatchInfoAsync.
            await Task.WhenAll(taskArray);

            return true;
        }
    }
}

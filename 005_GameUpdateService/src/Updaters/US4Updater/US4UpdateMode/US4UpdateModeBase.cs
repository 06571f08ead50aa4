/*
 * Updates an installed game across one or more global versions. For each step between the local
 * and remote version, a subclass parses the file info maps and builds an UpdateInfo, and the
 * expected download size is summed. Each version's patch files are then downloaded by three
 * parallel workers, decompressed and applied as delta or full replacements, and files dropped from
 * the new map are deleted. A repair pass then checks installed files against the new map by
 * existence and size and downloads full copies of any that differ. The subclass must fill the
 * shared state (_FileInfoData, _PatchInfo, the cancellation source and the byte counters) in
 * ParseFileInfoMapAsync and MakePatchInfoAsync before the download steps read it.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.ExtendComponent;
using GameUpdateService.Helpers;
using AldeNo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FileInfo = Fenberia.Data.Models.Update.FileInfo;

namespace GameUpdateService.Updaters.US4Updater.US4UpdateMode
{
    /// <summary>
    /// Base for the update modes. Subclasses supply how a version's file maps are read and how its
    /// patch list is built, and this class runs the download, patch, delete and repair steps around
    /// them.
    /// </summary>
    internal abstract class US4UpdateModeBase : US4UpdateBase
    {
        #region Const
        protected const uint MAX_MAKE_UPDATE_LIST_TASK_SIZE = 1;
        /// <summary>
        /// Number of worker tasks ParallelDownload starts; they all pull from one shared queue.
        /// </summary>
        protected const uint MAX_DOWNLAD_TASK_SIZE = 3;
        protected const int DUE_TIME = 100;
        protected const int DefaultConnectionLimit = 4;
        #endregion

        /// <summary>
        /// Host part of every download URL, taken from the game in Init.
        /// </summary>
        protected string _RepositoryAddress = null;
        /// <summary>
        /// Old and new file info maps for the version step being prepared; LoadPatchFileInfo copies
        /// references to both into the UpdateInfo it builds.
        /// </summary>
        protected FileInfoData _FileInfoData = null;
        /// <summary>
        /// Replaced on every StartUpdateAsync, so Stop and Pause only cancel the current run; a
        /// later Resume gets a fresh, uncancelled source.
        /// </summary>
        protected CancellationTokenSource _CancellationTokenSource = null;

        /// <summary>
        /// UpdateInfo currently being prepared, downloaded or repaired; most methods below read it
        /// rather than taking it as an argument.
        /// </summary>
        protected UpdateInfo _PatchInfo = null;

        protected bool _NeedsRepair = false;

        protected const int DefaultUpdaterLevelKey = 1;

        /// <summary>
        /// Bytes received so far; the download workers add to it through Interlocked in OnProgress.
        /// </summary>
        protected long _CurrentDownloadSize = 0;
        /// <summary>
        /// Denominator for progress. ExecuteUpdateCycleAsync sums patch sizes into it, and
        /// ExecuteRepairProcess overwrites it with the recovery size.
        /// </summary>
        protected long _DownloadTotalSize = 0;
        /// <summary>
        /// The three percentages add up to 100: preparation 10, update 10 to 90, recovery checking
        /// 90 to 100.
        /// </summary>
        protected int RecoverCheckingPercentage { get; set; } = 10;
        protected int UpdateTotalPercentage { get; set; } = 80;
        protected int PreparationPercentage { get; set; } = 10;

        #region Virtual Method
        protected abstract Task<bool> MakePatchInfoAsync(int versionIndex, CancellationToken token);

        protected abstract Task<bool> ParseFileInfoMapAsync(int oldGlobalVersion);

        /// <summary>
        /// The repository address is stored before the base Init runs, so it is already set when
        /// anything in that call reads it.
        /// </summary>
        public override void Init(GameInfo game, string installPath, LanguagePackageUpdateFiles exclusionList)
        {
            _RepositoryAddress = game.RepositoryUrl;
            base.Init(game, installPath, exclusionList);
        }

        /// <summary>
        /// Starts the update without awaiting it; the outcome is reported only through
        /// OnUpdateComplete or OnUpdateStop.
        /// </summary>
        public override void Start()
        {
            StartUpdateAsync();
        }

        public override void Stop()
        {
            _CancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Pausing cancels exactly like Stop; nothing of the run is kept, and Resume starts a full
        /// new cycle.
        /// </summary>
        public override void Pause()
        {
            _CancellationTokenSource?.Cancel();
        }

        public override void Resume()
        {
            StartUpdateAsync();
        }

        /// <summary>
        /// Resets the byte counters and creates a new cancellation source, then runs the update
        /// cycle and the after-cycle step in order. A false from the cycle or from the after step
        /// raises OnUpdateStop; only success of both raises OnUpdateComplete. Any exception is
        /// logged, cancels the run and ends in OnUpdateStop.
        /// </summary>
        protected virtual async Task StartUpdateAsync()
        {
            Logger.Instance.Debug("StartUpdateAsync");
            _CancellationTokenSource = new CancellationTokenSource();
            _CurrentDownloadSize = 0;
            _DownloadTotalSize = 0;
            OnUpdateStart();

            try
            {
                if (await ExecuteUpdateCycleAsync() == false)
                {
                    OnUpdateStop();
                    return;
                }

                if (await AfterUpdateCycleAsync() == true)
                {
                    OnUpdateComplete();
                    return;
                }

                OnUpdateStop();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                Stop();
                OnUpdateStop();
            }
        }

        /// <summary>
        /// By default the step after the cycle is a repair pass over the last _PatchInfo;
        /// subclasses may replace it.
        /// </summary>
        protected virtual async Task<bool> AfterUpdateCycleAsync()
        {
            return await ExecuteRepairProcess();
        }
        #endregion

        /// <summary>
        /// Builds _PatchInfo for the step from versionIndex - 1 to versionIndex, using the maps
        /// already in _FileInfoData. The patch map comes from the local
        /// $Patch$/{versionIndex}/PatchFileInfo_{GameId}_{versionIndex}.dat, and any parse result
        /// other than Success gives false. Example: versionIndex 7 sets OldGlobalVersion 6 and
        /// NewGlobalVersion 7.
        /// </summary>
        protected bool LoadPatchFileInfo(int versionIndex)
        {
            var localPatchPath = $@"{_InstallPath}/$Patch$/{versionIndex}/";

            var localPatchFilePath = $"{localPatchPath}PatchFileInfo_{_Game.GameId}_{versionIndex}.dat";
            _PatchInfo = new UpdateInfo() { OldGlobalVersion = versionIndex - 1, NewGlobalVersion = versionIndex, OldFileInfoMap = _FileInfoData.OldFileInfoMap, NewFileInfoMap = _FileInfoData.NewFileInfoMap, NewPatchInfoMap = new PatchInfoMap() };

            if (_PatchInfo.NewPatchInfoMap.ParseInfoMap(localPatchFilePath) != FileInfoMapError.Success)
                return false;
            return true;
        }

        /// <summary>
        /// Runs in two phases. First, every version step from LocalGlobalVersion upward is prepared
        /// through the subclass hooks and its download size is summed. Then each prepared patch is
        /// downloaded, applied and cleaned up in order. Any hook or download returning false ends
        /// the cycle with false.
        /// </summary>
        internal virtual async Task<bool> ExecuteUpdateCycleAsync()
        {
            var updatePatchList = new List<UpdateInfo>();
            _DownloadTotalSize = 0;

            _FileInfoData = new FileInfoData();

            // With _GlobalVersionCount 3 and LocalGlobalVersion 4, the steps are 4→5, 5→6 and 6→7,
            // and remoteVersion is always one above oldGlobalVersion.
            for (int i = 0; i < _GlobalVersionCount; i++)
            {
                var oldGlobalVersion = LocalGlobalVersion + i;
                var remoteVersion = oldGlobalVersion + 1;

                var oldVersionURL = $"http://{_RepositoryAddress}/{_Game.GameId}/{oldGlobalVersion}/Patch/";
                var remoteURL = $"http://{_RepositoryAddress}/{_Game.GameId}/{remoteVersion}/Patch/";

                var fileInfoMapURL = $"{oldVersionURL}FileInfoMap_{_Game.GameId}_{oldGlobalVersion}.dat.zip";
                var newFileInfoMapURL = $"{remoteURL}FileInfoMap_{_Game.GameId}_{remoteVersion}.dat.zip";

                var localPatchFolderPath = $@"{_InstallPath}/$Patch$/{remoteVersion}/";
                var fileInfoMapPath = $"{localPatchFolderPath}FileInfoMap_{_Game.GameId}_{oldGlobalVersion}.dat";
                var newFileInfoMapPath = $"{localPatchFolderPath}FileInfoMap_{_Game.GameId}_{remoteVersion}.dat";
                var localFileInfoPath = Path.Combine(_InstallPath, $"FileInfoMap_{_Game.GameId}.dat");

                var patchFileInfoMapURL = $"{remoteURL}PatchFileInfo_{_Game.GameId}_{remoteVersion}.dat.zip";
                var patchInfoPath = $"{localPatchFolderPath}PatchFileInfo_{_Game.GameId}_{remoteVersion}.dat";


                Logger.Instance.Debug($"oldGlobalVersion : {oldGlobalVersion}, remoteVersion : {remoteVersion}");

                OnUpdatePrepare(0);
                if (await ParseFileInfoMapAsync(oldGlobalVersion) == false)
                    return false;

                // The local FileInfoMap_{GameId}.dat is created if missing, because the next line
                // sets attributes on it and CopyFileInfoMap later overwrites it.
                if (!File.Exists(localFileInfoPath))
                {
                    Logger.Instance.Info($"Local FileInfoMap does not exist - {localFileInfoPath}");
                    if (DirectoryHelper.CreateDirectoryWithFile(localFileInfoPath) == false)
                    {
                        OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.LocalFileInfomationIOEixst, "CD_" + localFileInfoPath));
                        return false;
                    }
                }

                File.SetAttributes(localFileInfoPath, FileAttributes.Hidden);
                // The subclass must leave the prepared step in _PatchInfo when this returns true,
                // since that reference is what gets queued and sized below.
                if (await MakePatchInfoAsync(remoteVersion, _CancellationTokenSource.Token) == false)
                    return false;

                updatePatchList.Add(_PatchInfo);

                // Adds this step's bytes to the running total, so the total covers every queued
                // version.
                CalcTotalDownloadSize();
            }

            Logger.Instance.Info($"ExecuteUpdateCycleAsync OnUpdatePrepare {_DownloadTotalSize}");
            OnUpdatePrepare(_DownloadTotalSize); // 업데이트 후 checkupdate 전에 종료할경우 1%로 표시되는것을 정상처리 하기 위해
            // No steps were queued, so no patch is applied. Only the repair pass, the removed-file
            // cleanup and the copy of the remote version's map run. This branch needs _PatchInfo
            // already set, otherwise ExecuteRepairProcess returns false.
            if (updatePatchList.Count == 0)
            {
                // _DownloadTotalSize is zero here, because the loop never ran, so this adds
                // nothing, and progress shows only the preparation share.
                OnProgress((long)(_DownloadTotalSize * 0.9));
                if (await ExecuteRepairProcess() == false)
                    return false;

                await Task.Run(() =>
                {
                    DeleteFilesFromRemovedType();
                });

                CopyFileInfoMap(_RemoteGlobalVersion);
                return true;
            }

            int patchFileCount = updatePatchList.Count;
            // _PatchInfo is reassigned before each download, because DownloadUpdateFilesAsync,
            // DecompressAndPatchAsync and DeleteFilesFromRemovedType all read it instead of taking
            // a parameter.
            foreach (var patchInfo in updatePatchList)
            {
                _PatchInfo = patchInfo;
                int version = patchInfo.NewGlobalVersion;

                var localPatchFolderPath = $@"{_InstallPath}/$Patch$/{version}/";
                if (await DownloadUpdateFilesAsync(localPatchFolderPath) == false)
                    return false;

                // Workers can stop early on cancellation while DownloadUpdateFilesAsync still
                // returns true, so cancellation is checked again before any file is deleted.
                if (_CancellationTokenSource.IsCancellationRequested)
                    return false;

                await Task.Run(() =>
                {
                    DeleteFilesFromRemovedType();
                });

                // Only intermediate versions copy their map into the install folder and write the
                // version info here. The last version is left for the after-cycle step.
                if (patchInfo.NewGlobalVersion != _RemoteGlobalVersion)
                {
                    CopyFileInfoMap(version);
                    var versionProps = new VersionInfoProperties();
                    versionProps.GlobalVersion = patchInfo.NewGlobalVersion.ToString();
                    versionProps.DownloadIndex = _Game.DownloadIndex.ToString();

                    UpdateVersionInfoFile(versionProps);
                }
            }

            return true;
        }

        /// <summary>
        /// Overwrites the install folder's FileInfoMap_{GameId}.dat with the map stored under
        /// $Patch$/{globalVersion}/. Hidden is cleared before the overwrite and set again
        /// afterwards. A missing source file throws out of File.Copy to the caller.
        /// </summary>
        protected void CopyFileInfoMap(int globalVersion)
        {
            var localPatchFolderPath = $@"{_InstallPath}/$Patch$/{globalVersion}/";
            var fileInfoMapPath = $"{localPatchFolderPath}FileInfoMap_{_Game.GameId}_{globalVersion}.dat";
            var localFileInfoPath = Path.Combine(_InstallPath, $"FileInfoMap_{_Game.GameId}.dat");

            if (File.Exists(localFileInfoPath))
                File.SetAttributes(localFileInfoPath, FileAttributes.Normal);
            File.Copy(fileInfoMapPath, localFileInfoPath, true);
            File.SetAttributes(localFileInfoPath, FileAttributes.Hidden);
        }

        /// <summary>
        /// Flattens every bucket of UpdateInfoMap and adds their DownloadFileSize values. Example:
        /// buckets holding 100 and 50+25 bytes add 175 to the total.
        /// </summary>
        protected virtual void CalcTotalDownloadSize()
        {
            var concatList = _PatchInfo.UpdateInfoMap.Values.SelectMany(x => x).ToList();
            _DownloadTotalSize += concatList.Sum(z => z.DownloadFileSize);
        }

        /// <summary>
        /// Deletes every entry in the removed bucket whose type is Removed, resolved against
        /// _InstallPath. Entries that resolve outside the install folder are reported with an RF_
        /// prefix and skipped. A failed delete is reported without stopping the loop.
        /// </summary>
        private void DeleteFilesFromRemovedType()
        {
            if (_PatchInfo != null)
            {
                // Remove 된 파일들 삭제처리
                var removedList = _PatchInfo.UpdateInfoMap[(int)UpdateInfoType.RemovedInfoType].FindAll(x => x.UpdateFileType == UpdateFileType.Removed);
                foreach (var removed in removedList)
                {
                    var deleteFile = _InstallPath + "/" + removed.FileName;
                    if (!IsPathInFolder(_InstallPath, deleteFile))
                    {
                        OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.LocalFileInfomationIOEixst, "RF_" + deleteFile));
                        continue;
                    }
                    DeleteRemovedTypeFile(deleteFile);
                }
            }
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and compares them case-insensitively. A
        /// trailing separator is added so that "C:/Game" does not accept "C:/GameX/a". Example:
        /// folder "C:/Game" and path "C:/Game/../Other/a" resolve to "C:\Other\a", which is not
        /// under "C:\Game\", so the result is false. Any exception from resolving, such as invalid
        /// characters, also gives false.
        /// </summary>
        private static bool IsPathInFolder(string folder, string path)
        {
            try
            {
                var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseFullPath += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns an exception from the delete into an RF_ error event, so one locked file does not
        /// stop the others from being deleted.
        /// </summary>
        private void DeleteRemovedTypeFile(string deleteFile)
        {
            try
            {
                DeleteFileSetNormal(deleteFile);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.LocalFileInfomationIOEixst, "RF_" + deleteFile, ex));
            }
        }

        /// <summary>
        /// Clears all attributes and the read-only flag before deleting, so read-only or hidden
        /// files can be removed. A missing file is ignored, while other failures are logged and
        /// rethrown to the caller.
        /// </summary>
        private void DeleteFileSetNormal(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal); // 파일 일기 전용 속성 제거
                    var fileInfo = new System.IO.FileInfo(filePath);
                    fileInfo.IsReadOnly = false;
                    fileInfo.Delete();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }

        }

        /// <summary>
        /// Downloads one map archive to downloadPath with no progress callback, under the current
        /// cancellation token.
        /// </summary>
        protected async Task<bool> DownloadMapFileAsync(string fileInfoUrl, string downloadPath)
        {
            if (await DownloadByHttpWebRequester(_CancellationTokenSource.Token, downloadPath, fileInfoUrl, null) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Errors are reported as DC_ events and not thrown, so callers continue even if outputFile
        /// was not produced. The archive is deleted only when isDelete is true.
        /// </summary>
        protected void DeCompressFiles(string inputFile, string outputFile, bool isDelete = true)
        {
            try
            {
                Logger.Instance.Debug($"DeCompressFiles : {outputFile}");
                FilePatchHelper.DeCompressFiles(inputFile, outputFile);

                if (isDelete)
                {
                    if (File.Exists(inputFile))
                    {
                        DeleteFileSetNormal(inputFile);
                    }
                }
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.LocalFileInfomationIOEixst, "DC_" + inputFile, ex));
            }
        }

        /// <summary>
        /// Every key in the old map that the new map reports as NotFoundError becomes a Removed
        /// entry in the removed bucket. A null patch or old map adds nothing, and an exception
        /// stops the scan but keeps the entries already added.
        /// </summary>
        protected void MakeRemovedPatchInfo(UpdateInfo patchInfo)
        {
            FileInfoMap oldMap = patchInfo?.OldFileInfoMap;
            if (oldMap == null)
                return;

            var oldFiles = oldMap.GetList();
            try
            {

                for (int i = 0; i < oldFiles.Count; i++)
                {
                    var oldFile = oldFiles[i];
                    if (patchInfo.NewFileInfoMap.Find(oldFile.Key, out FileInfo newFile) == FileInfoMapError.NotFoundError)
                    {
                        var newInfo = new UpdateFileInfo(oldFile.Value);
                        newInfo.UpdateFileType = UpdateFileType.Removed;

                        patchInfo.UpdateInfoMap[(int)UpdateInfoType.RemovedInfoType].Add(newInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Drops the first backslash segment and the last dot-extension, then removes any ".dlt" or
        /// ".zip" left in the rest. Example: "a\\b\\c.txt.dlt.zip" gives "b\\c.txt". A single
        /// segment only loses ".zip", so "x.zip" gives "x". A last segment without a dot becomes
        /// empty. Exceptions give null.
        /// </summary>
        protected string SplitNameForDeltaAndZipFile(string fileName)
        {
            try
            {
                string[] datas = fileName.Split(new char[] { '\\' });
                if (datas.Length < 2)
                {
                    if (datas[0].Contains(".zip"))
                        return fileName.Replace(".zip", "");
                    else
                        return fileName;
                }

                string lastPath = datas[datas.Length - 1];
                string[] changeLastPath = lastPath.Split(new char[] { '.' });
                string lastPathExtensionChange = string.Empty;

                if (changeLastPath.Length > 1)
                {
                    lastPathExtensionChange += changeLastPath[0];
                    for (int p = 1; p < changeLastPath.Length - 1; p++)
                    {
                        lastPathExtensionChange += "." + changeLastPath[p];
                    }

                }

                datas[datas.Length - 1] = lastPathExtensionChange;


                string lastName = string.Empty;
                if (datas.Length > 1)
                {
                    lastName = datas[1];
                    for (int i = 2; i < datas.Length; i++)
                        lastName += "\\" + datas[i];
                }

                lastName = lastName.Replace(".dlt", "").Replace(".zip", "");
                return lastName;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Needs _PatchInfo, and returns false without it. It scans for damaged files on a worker
        /// thread, sets the progress total to the recovery size, and downloads the recovery list
        /// into the remote version's $Patch$ folder. Cancellation raises OnUpdateStop itself and
        /// returns false. Other exceptions propagate to the caller, and _NeedsRepair is cleared
        /// only on success.
        /// </summary>
        protected async Task<bool> ExecuteRepairProcess()
        {
            if (_PatchInfo == null)
                return false;

            OnRecoverCheckEvent();
            try
            {
                await Task.Run(() => MakeRepairPatchInfo(_PatchInfo));

                var recoverTotalSize = _PatchInfo.GetRecoverList().Sum(z => z.DownloadFileSize);
                _DownloadTotalSize = Convert.ToInt64(recoverTotalSize);

                // With nothing to recover, none of the recover start or end events are raised.
                if (_DownloadTotalSize > 0)
                {
                    OnRecoverStartEvent(_DownloadTotalSize);
                    _CurrentDownloadSize = 0;

                    var localPatchFolderPath = $@"{_InstallPath}/$Patch$/{_RemoteGlobalVersion}/";
                    if (await RecoverFilesAsync(localPatchFolderPath) == false)
                        return false;

                    OnRecoverEndEvent();
                }
            }
            catch (OperationCanceledException taskCancelEx)
            {
                Logger.Instance.Error(taskCancelEx);
                OnUpdateStop();

                return false;
            }

            _NeedsRepair = false;

            return true;
        }

        /// <summary>
        /// Only files with FileLevel below 2 are checked, and files excluded by an active
        /// language-package update are skipped. A file needs recovery when it is missing or its
        /// length differs from the map; hashes are not compared. It is queued only if the new patch
        /// map has an entry for it, as a Full download of the new global version.
        /// </summary>
        private void MakeRepairPatchInfo(UpdateInfo patchInfo)
        {
            List<KeyValuePair<string, FileInfo>> localFiles = patchInfo.NewFileInfoMap.GetList();
            localFiles = localFiles.FindAll(x => x.Value.FileLevel < 2);
            if (localFiles == null)
                return;
            try
            {
                for (int i = 0; i < localFiles.Count; i++)
                {
                    if (_CancellationTokenSource.IsCancellationRequested)
                        _CancellationTokenSource.Token.ThrowIfCancellationRequested();

                    if (RecoverCheckingPercentage != 0)
                    {
                        // Maps the scan position into the last 10 percent: with 10 files, the
                        // fifth (i = 4) gives 10 + 80 + (int)(0.5 * 10) = 95.
                        var percentage = PreparationPercentage + UpdateTotalPercentage + (int)((double)(i + 1) / localFiles.Count * RecoverCheckingPercentage);
                        OnRecoverCheckProgressEvent(percentage, _CurrentDownloadSize);
                    }

                    var localFile = localFiles[i];
                    var isNeedsRecovery = false;

                    if (_NeedsLanguagePackageUpdate && _LanguagePackageUpdateFiles != null && _LanguagePackageUpdateFiles.ExcludingFiles.Exists(localFile.Value.FileName))
                    {
                        continue;
                    }

                    if (!File.Exists(_InstallPath + "/" + localFile.Value.FileName)) // 없을때 / 크기 같을때
                    {
                        isNeedsRecovery = true;
                    }
                    else
                    {
                        System.IO.FileInfo localFileInfo = new System.IO.FileInfo(_InstallPath + "/" + localFile.Value.FileName);
                        if (localFileInfo.Length != localFile.Value.FileSize)
                        {
                            isNeedsRecovery = true;
                        }
                    }

                    if (isNeedsRecovery && _PatchInfo.NewPatchInfoMap.Find(localFile.Value.FileName, out PatchInfo newPatchInfo) == FileInfoMapError.Success) // 크기 다를때
                    {
                        var recoverFile = new UpdateFileInfo(localFile.Value, newPatchInfo, UpdateFileType.Full, _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion); // 다운 받을 데이터 셋업

                        patchInfo.AddRecoverList(localFile.Key, recoverFile); // 다운 받을 파일 리스트 추가
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Flattens the recovery list so that split archives contribute each of their parts and
        /// plain files contribute themselves. Each part is downloaded into the Patch/ subfolder and
        /// handed to DecompressAndPatchAsync. Cancellation or a failed download returns false,
        /// while a destination outside the folder is reported as a DR_ error and skipped.
        /// </summary>
        private async Task<bool> RecoverFilesAsync(string downlodPatchPath)
        {
            Logger.Instance.Debug("RecoverFilesAsync");
            if (_PatchInfo != null)
            {
                List<UpdateFileInfo> changeFiles = new List<UpdateFileInfo>();
                var recoveryPatchFiles = _PatchInfo.GetRecoverList();
                foreach (var changedInfo in recoveryPatchFiles)
                {
                    if (changedInfo.ChildFileList != null && changedInfo.ChildFileList.Count > 0)
                    {
                        changeFiles.AddRange(changedInfo.ChildFileList);
                    }
                    else
                    {
                        changeFiles.Add(changedInfo);
                    }
                }

                foreach (var changedInfo in changeFiles)
                {
                    if (_CancellationTokenSource.IsCancellationRequested)
                        return false;

                    if (!IsPathInFolder(downlodPatchPath + "Patch/", downlodPatchPath + "Patch/" + changedInfo.DestinationFilePath))
                    {
                        OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CannotFindMatchedFileName, "DR_" + changedInfo.DestinationFilePath));
                        continue;
                    }

                    // The callback adds bytes without Interlocked because recovery downloads run
                    // one after another. Percent is current / total * 100, truncated: 30 of 120
                    // bytes gives 25.
                    if (await DownloadByHttpWebRequester(_CancellationTokenSource.Token, downlodPatchPath + "Patch/" + changedInfo.DestinationFilePath, changedInfo.DownloadUrl, (downloadSize) =>
                    {
                        _CurrentDownloadSize += downloadSize;
                        var percentage = (int)Math.Truncate(((double)_CurrentDownloadSize / _DownloadTotalSize) * 100);

                        OnRecoverProgressEvent(percentage, _CurrentDownloadSize);
                    }, true) == false)
                    {
                        return false;
                    }

                    // Recovery entries are typed Full, so they take the replace branch of
                    // DecompressAndPatchAsync rather than the delta branch.
                    await DecompressAndPatchAsync(downlodPatchPath, recoveryPatchFiles, changedInfo);
                }
            }

            return true;
        }

        /// <summary>
        /// Callable from several download workers at once, so the byte count is added atomically.
        /// Percent is 10 plus the downloaded share of 80, so 50 of 200 bytes gives 10 + 20 = 30. A
        /// zero total keeps progress at 10 and avoids dividing by zero.
        /// </summary>
        protected virtual void OnProgress(long downloadSize)
        {
            Interlocked.Add(ref _CurrentDownloadSize, downloadSize);
            var percentage = PreparationPercentage + ((_DownloadTotalSize == 0) ? 0 : (int)Math.Truncate(((double)_CurrentDownloadSize / _DownloadTotalSize) * UpdateTotalPercentage));
            OnUpdateProgress(percentage, _CurrentDownloadSize);
        }

        /// <summary>
        /// Returns true only when the file exists under the install path with the expected size and
        /// a matching hash. A missing file or a size mismatch returns false without hashing.
        /// </summary>
        protected virtual bool ShouldUpdate(FileInfo fInfo)
        {
            string fPath = System.IO.Path.Combine(_InstallPath ?? "", fInfo.FileName);
            if (!File.Exists(fPath))
            {
                return false;
            }

            System.IO.FileInfo localFileinfo = new System.IO.FileInfo(fPath);
            if (localFileinfo.Length == fInfo.FileSize)
            {
                if (FilePatchHelper.EqualsFileHash(fPath, fInfo.FileHash))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns one downloaded patch part into an installed file. It first checks that all three
        /// paths stay inside their folders, then joins split archives, decompresses, and either
        /// applies a delta against the old file or moves the full file into place. A failure in any
        /// step is reported as an error event and ends this file only.
        /// </summary>
        protected async Task DecompressAndPatchAsync(string localPatchFolderPath, List<UpdateFileInfo> updateInfo, UpdateFileInfo changedInfo)
        {
            #region LocalFunc
            Func<string, string> makeDpStreamFiestFileName = (path) => { return path.Replace(".dlt", ""); };
            // A file counts as split when it has more than one compressed part and every child
            // path contains ".z".
            Func<bool> getIsMultiCompressedAddedFile = () => (changedInfo.CompressedCount > 1 && changedInfo.ChildFileList.All(x => x.DestinationFilePath.Contains(".z")) == true);
            #endregion

            var updateFileName = localPatchFolderPath + "Patch/" + changedInfo.DestinationFilePath;
            var fileExtension = Path.GetExtension(changedInfo.DestinationFilePath);
            // Replace removes every occurrence of the extension, not only the trailing one.
            // "dir\\f.dat.dlt.zip" gives "dir\\f.dat.dlt" here, and deltaPatchFilePath then
            // becomes ".../Patch/dir\\f.dat".
            var updateFileNameWithoutExtension = changedInfo.DestinationFilePath.Replace(fileExtension ?? "", "");
            var outputPatchFilePath = localPatchFolderPath + "Patch/" + updateFileNameWithoutExtension;

            var decompressInputFileName = updateFileName;
            var deltaPatchFilePath = makeDpStreamFiestFileName(outputPatchFilePath);
            var originalLocalFilePath = Path.Combine(_InstallPath ?? "", changedInfo.FileName);

            if (!IsPathInFolder(localPatchFolderPath + "Patch/", updateFileName) || !IsPathInFolder(localPatchFolderPath + "Patch/", outputPatchFilePath) || !IsPathInFolder(_InstallPath, originalLocalFilePath))
            {
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CannotFindMatchedFileName, "DR_" + changedInfo.FileName));
                return;
            }

            // Only the part whose number equals CompressedCount goes further; earlier parts return
            // after being downloaded. Example: extension ".z03" has length 4, so the last 2
            // characters "03" are read, and the part goes ahead only when CompressedCount is 3.
            if (getIsMultiCompressedAddedFile())
            {
                var addedFileExtensionLength = fileExtension.Length - 2; // ex. mul006*.*.j00, *.*.j01 의 '.j' letter를 제거한 string 길이

                if (Convert.ToInt32(changedInfo.DestinationFilePath.Substring(changedInfo.DestinationFilePath.Length - addedFileExtensionLength, addedFileExtensionLength)) != changedInfo.CompressedCount)
                    return;

                var findFiles = updateInfo.FindAll(x => x.DestinationFilePath.Contains(updateFileNameWithoutExtension));
                if (findFiles.Count == 0)
                {
                    OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CannotFindMatchedFileName, "DR"));
                    return;
                }

                // Part paths are taken from the first list entry whose destination contains this
                // file's base name, in ChildFileList order, and joined into one .zip before
                // decompressing.
                var multiFilesName = new string[findFiles[0].CompressedCount];
                for (int i = 0; i < findFiles[0].ChildFileList.Count; i++)
                {
                    multiFilesName[i] = localPatchFolderPath + "Patch/" + findFiles[0].ChildFileList[i].DestinationFilePath;
                }

                var concatenateZipFileName = outputPatchFilePath + ".zip";
                await Task.Run(() => FileHelper.ConcatenateFiles(concatenateZipFileName, multiFilesName));

                decompressInputFileName = concatenateZipFileName;
            }

            // The archive is kept after decompressing, so ParallelDownload can later find it by
            // size and hash and skip downloading it again.
            await Task.Run(() => DeCompressFiles(decompressInputFileName, outputPatchFilePath, false));

            if (changedInfo.UpdateFileType == UpdateFileType.Changed)
            {
                Logger.Instance.Debug("UpdateFileType.Changed");
                var updateSourceFileName = localPatchFolderPath + "Patch/" + changedInfo.DestinationFilePath.Replace(fileExtension, "");

                // A delta needs the old map's hash for this file. If the file is missing there, a
                // DO_ error is reported and nothing is patched.
                if (_PatchInfo.OldFileInfoMap.Find(changedInfo.FileName, out FileInfo orgLocalFileInfo) != FileInfoMapError.Success)
                {
                    OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CannotFindMatchedFileName, "DO_" + changedInfo.FileName));
                    return;
                }

                // The delta is applied only if the installed file still matches the old hash.
                // Otherwise the file is queued for a full recovery download instead.
                if (File.Exists(originalLocalFilePath) && FilePatchHelper.EqualsFileHash(originalLocalFilePath, orgLocalFileInfo.FileHash))
                {
                    try
                    {
                        Logger.Instance.Debug($"VcDiffHelper Decode : {deltaPatchFilePath}");
                        // The output at deltaPatchFilePath is what gets hash-checked and moved
                        // over the installed file below.
                        var result = VcDiffHelper.Decode(originalLocalFilePath, updateSourceFileName, deltaPatchFilePath);
                        if (result != VcDiffHelper.vcdiff_error.VCD_OK)
                        {
                            OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CanNotMakeVcDiff, $"VD_{originalLocalFilePath} {result}"));
                            return;
                        }

                    }
                    catch (Exception ex)
                    {
                        OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CanNotMakeVcDiff, "VD_" + originalLocalFilePath, ex));
                        return;
                    }

                    // The decompressed delta is deleted before the result is checked. A result
                    // whose hash does not match the new FileHash is not installed, and the file is
                    // queued for full recovery.
                    try
                    {
                        Logger.Instance.Debug($"File.Delete {updateSourceFileName}");
                        DeleteFileSetNormal(updateSourceFileName);

                        if (FilePatchHelper.EqualsFileHash(deltaPatchFilePath, changedInfo.FileHash))
                        {
                            FileReplace(deltaPatchFilePath, originalLocalFilePath);
                        }
                        else
                        {
                            if (AddRecoveryList(changedInfo, _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion) == false)
                                return;
                        }
                    }
                    catch (Exception ex)
                    {
                        var errData = new UpdateErrorData((int)UpdateErrorCode.CanNotDecompress, "DD_" + originalLocalFilePath, ex);
                        var filePath = originalLocalFilePath;
                        try
                        {
                            var fileName = Path.GetFileName(filePath);
                            errData.Properties.Add("FileName", fileName);
                        }
                        catch (Exception)
                        {
                        }
                        errData.Properties.Add("FilePath", filePath);
                        OnUpdateError(this, errData);
                    }
                }
                else
                {
                    AddRecoveryList(changedInfo, _RepositoryAddress, _Game.GameId, _PatchInfo.NewGlobalVersion);
                    return;
                }
            }

            else
            {
                // Added and full files are moved straight from the decompressed output to the
                // install path, and missing parent folders are created first.
                Logger.Instance.Debug("Not UpdateFileType.Changed");
                try
                {
                    if (!Directory.Exists(Path.GetDirectoryName(originalLocalFilePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(originalLocalFilePath));
                    }

                    FileReplace(outputPatchFilePath, originalLocalFilePath);
                }
                catch (Exception ex)
                {
                    OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CanNotDecompress, "DD_" + originalLocalFilePath, ex));
                }

            }
        }

        /// <summary>
        /// Marks the entry AddNew and queues a Full download of the new version for it. The single
        /// &amp; evaluates both lookups, and the result is true only when the file is in both the
        /// new file map and the new patch map.
        /// </summary>
        private bool AddRecoveryList(UpdateFileInfo changedInfo, string address, string gameId, int newGlobalVersion)
        {
            changedInfo.UpdateFileType = UpdateFileType.AddNew;
            if (_PatchInfo.NewFileInfoMap.Find(changedInfo.FileName, out FileInfo newFileInfo) == FileInfoMapError.Success &
                _PatchInfo.NewPatchInfoMap.Find(changedInfo.FileName, out PatchInfo newPatchInfo) == FileInfoMapError.Success)
            {
                var recoverFile = new UpdateFileInfo(newFileInfo, newPatchInfo, UpdateFileType.Full, address, gameId, newGlobalVersion); // 다운 받을 데이터 셋업
                _PatchInfo.AddRecoverList(newFileInfo.FileName, recoverFile); // 다운 받을 파일 리스트 추가
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes the destination and then moves the source over it. IO and access errors fall
        /// back to AlternativeReplace, while any other exception is logged and rethrown.
        /// </summary>
        private void FileReplace(string src, string dest)
        {
            try
            {
                Logger.Instance.Debug($"File.Replace {dest}");
                if (File.Exists(dest))
                {
                    DeleteFileSetNormal(dest);
                }

                File.Move(src, dest);
            }
            catch (IOException iex)
            {
                Logger.Instance.Error(iex);
                AlternativeReplace(src, dest);
            }
            catch (UnauthorizedAccessException uex)
            {
                Logger.Instance.Error(uex);
                AlternativeReplace(src, dest);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the source is already gone. Over an existing destination it copies
        /// with overwrite and then deletes the source, otherwise it moves. The final attribute
        /// reset is best effort.
        /// </summary>
        private void AlternativeReplace(string src, string dest)
        {
            if (!File.Exists(src))
            {
                return;
            }

            if (File.Exists(dest))
            {
                File.Copy(src, dest, true);
                DeleteFileSetNormal(src);
            }
            else
            {
                File.Move(src, dest);
            }

            try
            {
                File.SetAttributes(dest, FileAttributes.Normal);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues the whole list and starts three workers that dequeue until the queue is empty.
        /// For each part, a file already on disk with matching size and hash is counted as progress
        /// and applied without downloading. Exceptions thrown inside a worker surface at
        /// Task.WhenAll below, outside this try, and reach the caller.
        /// </summary>
        protected async Task ParallelDownload(string localPatchFolderPath, List<UpdateFileInfo> updateList)
        {
            var updatequeue = new ConcurrentQueue<UpdateFileInfo>(updateList);

            var tasks = new Task[MAX_DOWNLAD_TASK_SIZE];
            try
            {
                for (int i = 0; i < MAX_DOWNLAD_TASK_SIZE; ++i)
                {
                    tasks[i] = Task.Run(async () =>
                    {
                        while (updatequeue.TryDequeue(out UpdateFileInfo item))
                        {
                            // A single-part item is added to its own ChildFileList, so the loop
                            // below treats plain and split files the same way.
                            if (item.CompressedCount == 1)    // No compressed Files.
                            {
                                item.ChildFileList.Add(item);
                            }

                            foreach (var childInfo in item.ChildFileList)
                            {
                                if (_CancellationTokenSource.Token.IsCancellationRequested)
                                    _CancellationTokenSource.Token.ThrowIfCancellationRequested();

                                var destinationLocalPatchFilePath = $"{localPatchFolderPath}Patch/{childInfo.DestinationFilePath}";
                                Logger.Instance.Debug($"ParallelDownload destinationLocalPatchFilePath {destinationLocalPatchFilePath}");
                                if (!IsPathInFolder($"{localPatchFolderPath}Patch/", destinationLocalPatchFilePath))
                                {
                                    OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CanNotParallelDownload, "PD_" + childInfo.DestinationFilePath));
                                    continue;
                                }
                                var isNeedsDownload = true;

                                if (File.Exists(destinationLocalPatchFilePath) == true &&
                                    new System.IO.FileInfo(destinationLocalPatchFilePath).Length == childInfo.DownloadFileSize &&
                                    FilePatchHelper.EqualsFileHash(destinationLocalPatchFilePath, childInfo.DownloadFileHash) == true)
                                {
                                    OnProgress(childInfo.DownloadFileSize);
                                    await DecompressAndPatchAsync(localPatchFolderPath, updateList, childInfo);
                                    isNeedsDownload = false;
                                }

                                if (isNeedsDownload)
                                {
                                    if (await DownloadByHttpWebRequester(_CancellationTokenSource.Token, destinationLocalPatchFilePath, childInfo.DownloadUrl, (downloadSize) =>
                                    {
                                        OnProgress(downloadSize);
                                    }, true) == false)
                                    {
                                        // Throws only if the token was cancelled, which ends this
                                        // worker with OperationCanceledException.
                                        _CancellationTokenSource.Token.ThrowIfCancellationRequested();
                                    }
                                    await DecompressAndPatchAsync(localPatchFolderPath, updateList, childInfo);
                                }
                            }
                        }
                    });
                }
            }
            catch (OperationCanceledException taskcancelEx)
            {
                Logger.Instance.Error(taskcancelEx);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                OnUpdateError(this, new UpdateErrorData((int)UpdateErrorCode.CanNotParallelDownload, "PD", ex));
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Buckets are processed in UpdateInfoMap order, each fully finished before the next
        /// starts, while files within a bucket download in parallel. Cancellation and other
        /// exceptions are logged and turned into false.
        /// </summary>
        protected virtual async Task<bool> DownloadUpdateFilesAsync(string localPatchFolderPath)
        {
            try
            {
                if (_PatchInfo != null)
                {
                    foreach (var patch in _PatchInfo.UpdateInfoMap)
                    {
                        await ParallelDownload(localPatchFolderPath, patch.Value);
                    }
                }

                return true;
            }
            catch (OperationCanceledException opEx)
            {
                Logger.Instance.Error(opEx);
                return false;
            }
            catch (AggregateException agEx)
            {
                foreach (var ex in agEx.InnerExceptions)
                {
                    Logger.Instance.Error(ex);
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Holds the parsed old and new maps for the version step being prepared.
        /// </summary>
        protected class FileInfoData
        {
            public FileInfoMap OldFileInfoMap { get; private set; }
            public FileInfoMap NewFileInfoMap { get; private set; }

            /// <summary>
            /// An empty path leaves that map empty rather than failing. If the old map fails to
            /// parse, the method returns before NewFileInfoMap is replaced, so it keeps its
            /// previous value.
            /// </summary>
            public async Task<bool> ReadFileInfoMap(string oldFileInfoPath, string newFileInfoPath)
            {
                OldFileInfoMap = new FileInfoMap();
                if (!string.IsNullOrEmpty(oldFileInfoPath) && OldFileInfoMap.ParseInfoMap(oldFileInfoPath) != FileInfoMapError.Success)
                    return false;
                NewFileInfoMap = new FileInfoMap();
                if (!string.IsNullOrEmpty(newFileInfoPath) && NewFileInfoMap.ParseInfoMap(newFileInfoPath) != FileInfoMapError.Success)
                    return false;

                return true;
            }
        }
    }
}

/*
 * Downloads a list of setup files through the GridDownload API and turns its callbacks into the
 * base downloader's install events. Init stores the URL list and target folder and initializes
 * GridDownload. Start and Resume subscribe every handler, create a job under the account name, add
 * each file and start the job. CheckInstallerSize first removes all handlers and any job, then
 * queues a size check for each URL. Completion and stop both go through DisposeKamuseDownloads,
 * which unsubscribes the handlers and destroys the job, so a later Start subscribes afresh.
 */
using System;
using System.Collections.Generic;
using Fenberia.Data.Models.Update;
using AldeNo;
using Kamuse;

namespace GameUpdateService.Updaters.SetupFileDownloader
{
    internal class SetupFileKamuseDownloader : SetupDownloaderBase
    {
        /// <summary>
        /// The prefix is always put in front of both names, so the defaults are "ncl2_kamuse" and a
        /// configured name "abc" becomes "ncl2_abc".
        /// </summary>
        private const string KamuseDefaultName = "kamuse";
        private const string KamusePrefix = "ncl2_";
        /// <summary>
        /// Job handle written by CreateJob through ref; 0 means no job, and Dispose resets it to 0
        /// after destroying the job.
        /// </summary>
        private int _CurrentKamuseJob;

        private string _KamuseAccountName = $"{KamusePrefix}{KamuseDefaultName}";
        private string _KamuseConfigName = $"{KamusePrefix}{KamuseDefaultName}";

        /// <summary>
        /// A null configData or an empty name keeps the matching default; each name is replaced on
        /// its own.
        /// </summary>
        public SetupFileKamuseDownloader(KamuseConfigData configData)
        {
            if (!string.IsNullOrEmpty(configData?.ConfigName))
            {
                _KamuseConfigName = KamusePrefix + configData?.ConfigName;
            }
            if (!string.IsNullOrEmpty(configData?.AccountName))
            {
                _KamuseAccountName = KamusePrefix + configData?.AccountName;
            }
        }

        public override void Init(IList<string> fileList, string downloadPath)
        {
            _FullDownloadUrlList = fileList;
            _DownloadPath = downloadPath;

            // SetConfig runs only on a fresh GDXE_OK start, so when the SDK is already loaded the
            // config set earlier stays in force; any other result is ignored.
            switch (GridDownload.Initailize())
            {
                case eGDX_RESULT.GDXE_OK:
                    GridDownload.SetConfig(_KamuseConfigName);
                    break;
                case eGDX_RESULT.GDXE_SDK_ALREADY_LOADED:
                    Logger.Instance.Info("Already Initialized Kamuse SDK");
                    break;
                case eGDX_RESULT.GDXE_ERROR_INIT_FAILED:
                    Logger.Instance.Info("Failed Kamuse SDK Initalize");
                    break;
            }
        }

        public override void Start()
        {
            GameInstallerDownloadByKamuse();
        }

        public override void Stop()
        {
            // Stop and Pause do the same thing; OnInstallStop is overridden below to unsubscribe
            // and destroy the job.
            GridDownload.StopStop(_CurrentKamuseJob);
            OnInstallStop();
        }

        public override void Resume()
        {
            GameInstallerDownloadByKamuse();
        }

        public override void CheckInstallerSize()
        {
            // Unsubscribing first keeps a handler added by an earlier Start from firing twice, and
            // the current job is destroyed before the size check begins.
            DisposeKamuseDownloads();
            GridDownload.OnFileSizeCheckCompleted += OnGridDown_FileSizeCheckCompleted;
            GridDownload.OnFileSizeCheckFailed += OnGridDown_FileSizeCheckFailed;

            foreach (var file in _FullDownloadUrlList)
            {
                GridDownload.AddFileSizeCheck(file);
            }

            GridDownload.StartFileSizeCheck();
        }

        public override void Dispose()
        {
            if (_CurrentKamuseJob != 0)
            {
                GridDownload.DestroyJob(_CurrentKamuseJob);
                _CurrentKamuseJob = 0;
            }
        }

        public override void Pause()
        {
            GridDownload.StopStop(_CurrentKamuseJob);
            this.OnInstallStop();
        }

        /// <summary>
        /// Always returns true; Start and Resume ignore the result.
        /// </summary>
        private bool GameInstallerDownloadByKamuse()
        {
            GridDownload.OnEngineUpdateInitialized += OnGridDown_EngineInitilaizedProgress;
            GridDownload.OnEngineUpdateCompleted += OnGridDown_EngineCompleted;
            GridDownload.OnEngineUpdateProgress += OnGridDown_EngineUpdateProgress;
            GridDownload.OnEngineUpdateCreateDirFailed += OnGridDown_EngineUpdateCreateDirFailed;
            GridDownload.OnEngineUpdateFailed += OnGridDown_EngineUpdateFailed;
            GridDownload.OnDataDownloadProgress += OnGridDown_DataDownloadProgress;
            GridDownload.OnDataDownloadCompleted += OnGridDown_DataDownloadCompleted;
            GridDownload.OnDataDownloadFailed += OnGridDown_DataDownloadFailed;
            GridDownload.OnFileSizeCheckCompleted += OnGridDown_FileSizeCheckCompleted;
            GridDownload.OnFileSizeCheckFailed += OnGridDown_FileSizeCheckFailed;
            GridDownload.OnJobInitialized += OnGridDown_JobInitialized;
            GridDownload.OnJobProgress += OnGridDown_JobProgress;
            GridDownload.OnJobCompleted += OnGridDown_JobCompleted;
            GridDownload.OnJobFileCompleted += OnGridDown_JobFileCompleted;
            GridDownload.OnJobError += OnGridDown_JobError;
            GridDownload.OnJobRequestResume += OnGridDown_JobRequestResume;

            var kamuseAccountName = _KamuseAccountName;

            // _CurrentKamuseJob is filled through ref here, and later calls to AddFile,
            // SetResumeAsk and StartJob use that handle.
            GridDownload.CreateJob(ref _CurrentKamuseJob, "", kamuseAccountName);

            foreach (var downloadFile in _FullDownloadUrlList)
            {
                var lastPos = downloadFile.LastIndexOf('/');
                if (lastPos > 0)
                {
                    var fileName = downloadFile.Substring(lastPos + 1);
                    GridDownload.AddFile(_CurrentKamuseJob, downloadFile, _DownloadPath, fileName);
                }
            }

            // Set before StartJob; the OnJobRequestResume handler answers the resulting resume
            // requests.
            GridDownload.SetResumeAsk(_CurrentKamuseJob);
            GridDownload.StartJob(_CurrentKamuseJob, true);
            // Raised as soon as StartJob returns, before OnJobInitialized reports the total size.
            this.OnInstallStart();
            return true;
        }

        private void DisposeKamuseDownloads()
        {
            GridDownload.OnEngineUpdateInitialized -= OnGridDown_EngineInitilaizedProgress;
            GridDownload.OnEngineUpdateCompleted -= OnGridDown_EngineCompleted;
            GridDownload.OnEngineUpdateProgress -= OnGridDown_EngineUpdateProgress;
            GridDownload.OnEngineUpdateCreateDirFailed -= OnGridDown_EngineUpdateCreateDirFailed;
            GridDownload.OnEngineUpdateFailed -= OnGridDown_EngineUpdateFailed;
            GridDownload.OnDataDownloadProgress -= OnGridDown_DataDownloadProgress;
            GridDownload.OnDataDownloadCompleted -= OnGridDown_DataDownloadCompleted;
            GridDownload.OnDataDownloadFailed -= OnGridDown_DataDownloadFailed;
            GridDownload.OnFileSizeCheckCompleted -= OnGridDown_FileSizeCheckCompleted;
            GridDownload.OnFileSizeCheckFailed -= OnGridDown_FileSizeCheckFailed;
            GridDownload.OnJobInitialized -= OnGridDown_JobInitialized;
            GridDownload.OnJobProgress -= OnGridDown_JobProgress;
            GridDownload.OnJobCompleted -= OnGridDown_JobCompleted;
            GridDownload.OnJobFileCompleted -= OnGridDown_JobFileCompleted;
            GridDownload.OnJobError -= OnGridDown_JobError;
            GridDownload.OnJobRequestResume -= OnGridDown_JobRequestResume;

            // Dispose acts only on a nonzero handle, so calling this again after cleanup is
            // harmless.
            Dispose();
        }

        /// <summary>
        /// Answers the request for the current job with both flags set to true.
        /// </summary>
        private void OnGridDown_JobRequestResume(int job)
        {
            var making = true;
            var retry = true;

            GridDownload.SetResume(_CurrentKamuseJob, making, retry);
        }

        private void OnGridDown_JobError(int job, ref ST_GDX_JOB_ERROR data)
        {
            Logger.Instance.Info($"{data.ErrorType} : {data.DetailInfo}");
            // Every job error is reported as FileNotFound, tagged "KE_" followed by the error type
            // and detail.
            this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.FileNotFound,
                                                                $"KE_{data.ErrorType} {data.DetailInfo}"));
        }

        private void OnGridDown_JobFileCompleted(int job, ref ST_GDX_JOB_FILE_COMPLETE data)
        {
        }

        private void OnGridDown_JobCompleted(int job, ref ST_GDX_JOB_COMPLETE data)
        {
            this.OnInstallComplete();
        }

        private void OnGridDown_JobProgress(int job, ref ST_GDX_JOB_PROGRESSEX data)
        {
            // Progress for any job other than the current one is dropped.
            if (_CurrentKamuseJob != job)
            {
                return;
            }
            // The received size is stored on the base before OnInstallProgress is raised with the
            // percent.
            CurrentDownloadSize = (long)data.FileRecvSize;
            this.OnInstallProgress((int)data.Percent, CurrentDownloadSize);
        }

        private void OnGridDown_JobInitialized(int job, ref ST_GDX_JOB_INITIALIZE data)
        {
            // The total is stored before OnInstallPrepare so listeners can read DownloadTotalSize.
            DownloadTotalSize = (long)data.TotalSize;
            this.OnInstallPrepare(DownloadTotalSize);
        }

        private void OnGridDown_FileSizeCheckFailed()
        {
            // Short codes tell failure sources apart: "KF" size check, "KD" data download, "KE"
            // engine update; "KD" is also used with UnknownArgument when a directory cannot be
            // created.
            this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.KamuseSDK, "KF"));
        }

        private void OnGridDown_FileSizeCheckCompleted(long size)
        {
            this.OnCheckInstallerSize(size);
        }

        private void OnGridDown_DataDownloadFailed()
        {
           this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.KamuseSDK, "KD"));
        }

        private void OnGridDown_DataDownloadCompleted(ref ST_GDX_DOWNLOAD_DATA data)
        {
            // Once the data download finishes, a size check is queued again for every URL; its
            // result arrives through OnGridDown_FileSizeCheckCompleted as OnCheckInstallerSize.
            foreach (var file in _FullDownloadUrlList)
            {
                GridDownload.AddFileSizeCheck(file);
            }

            GridDownload.StartFileSizeCheck();
        }

        private void OnGridDown_DataDownloadProgress(ref ST_GDX_DOWNLOAD_DATA_PROGRESS data)
        {
        }

        private void OnGridDown_EngineUpdateFailed()
        {
            this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.KamuseSDK, "KE"));
        }

        private void OnGridDown_EngineUpdateCreateDirFailed()
        {
            this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.UnknownArgument, "KD"));
        }

        private void OnGridDown_EngineUpdateProgress(ref ST_GDX_ENGINE_UPDATE_PROGRESS data)
        {

        }

        private void OnGridDown_EngineCompleted()
        {
        }

        private void OnGridDown_EngineInitilaizedProgress(ref ST_GDX_ENGINE_UPDATE_INITIALIZE data)
        {
        }

        /// <summary>
        /// Cleanup runs before the base event, so the job is already destroyed and the handlers
        /// removed when completion listeners run.
        /// </summary>
        protected override void OnInstallComplete()
        {
            DisposeKamuseDownloads();
            base.OnInstallComplete();
        }

        protected override void OnInstallStop()
        {
            DisposeKamuseDownloads();
            base.OnInstallStop();
        }

        /// <summary>
        /// Errors go straight to the base without cleanup; the job and handlers stay in place.
        /// </summary>
        protected override void OnInstallError(UpdateErrorData errorData)
        {
            base.OnInstallError(errorData);
        }
    }
}

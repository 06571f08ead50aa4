/*
 * Downloads a list of setup files over HTTP into a local folder and reports start, prepare,
 * progress, completion, stop and error events through the base class. Init stores the URL list and
 * target folder. Start and Resume each launch the same run on the thread pool. That run queries
 * every file's size, sums them as the total, then walks the URLs in order, skipping files already
 * on disk at full size and downloading the rest. Stop, Pause and Dispose cancel the token source
 * of the latest run, and a cancelled run ends with a stop event instead of an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FileInfo = System.IO.FileInfo;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GameUpdateService.Helpers;
using Fenberia.Data.Models.Update;
using AldeNo;
using Logger = AldeNo.Logger;

namespace GameUpdateService.Updaters.SetupFileDownloader
{
    internal class SetupFileDownloader : SetupDownloaderBase
    {
        private CancellationTokenSource _CancellationTokenSource;
        private async Task<bool> GameInstallerDownloadByHttpWebRequestAsync()
        {
            try
            {
                // Made before the size query, so a Stop or Pause during it cancels this run.
                _CancellationTokenSource = new CancellationTokenSource();
                this.OnInstallStart();
                // Inputs are only checked here, at the start of each run, so an empty list or
                // empty path gives an InvalidArgument error.
                if (!_FullDownloadUrlList.Any() || string.IsNullOrEmpty(_DownloadPath))
                {
                    this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.InvalidArgument));
                    return false;
                }

                var downloader = new HttpWebRequester();
                var totalSizes = await downloader.GetFileTotalSize(_FullDownloadUrlList, CancellationToken.None);
                if (totalSizes == null)
                {
                    this.OnInstallError(new UpdateErrorData((int)UpdateErrorType.FileNotFound));
                    return false;
                }

                // The total is the sum of the reported sizes and is the denominator for every
                // progress percentage below.
                DownloadTotalSize = totalSizes.Values.Sum(x => x);
                this.OnInstallPrepare(DownloadTotalSize);

                foreach (var url in _FullDownloadUrlList)
                {
                    // Cancellation is checked between files, and the token is also passed into
                    // each download.
                    if (_CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        _CancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }

                    // The local name is the last '/' segment, so ".../files/setup.bin" is saved as
                    // "setup.bin" under the download path.
                    var fileName = url.Split('/');
                    var localFile = Path.Combine(_DownloadPath,fileName.LastOrDefault());
                    if (totalSizes.ContainsKey(url))
                    {
                        var localFileInfo = new FileInfo(localFile);
                        // A file counts as already downloaded only if its length equals the
                        // reported size. For example, 50 bytes found against a 200-byte total
                        // reports 25%. URLs without a reported size are always downloaded.
                        if (File.Exists(localFileInfo.FullName) && localFileInfo.Length == totalSizes[url])
                        {
                            CurrentDownloadSize += localFileInfo.Length;
                            var downloadProgress = (int)Math.Truncate((double)(CurrentDownloadSize)
                                                                      / (double)(DownloadTotalSize) * 100);
                            this.OnInstallProgress(downloadProgress, CurrentDownloadSize);
                            continue;
                        }
                        
                    }
                    // A failed file ends the whole run, so the files after it are not attempted.
                    if(!await DownloadByHttpWebRequester(
                           _CancellationTokenSource.Token, localFile, url))
                    {
                        return false;
                    }
                }

                this.OnInstallComplete();
            }
            catch(OperationCanceledException ex)
            {
                Logger.Instance.Error(ex);
                OnInstallStop();
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                OnInstallError(new UpdateErrorData((int) UpdateErrorType.SetupDownloader, "SG", ex));
                return false;
            }
            
            return true;
        }


        private async Task<bool> DownloadByHttpWebRequester(CancellationToken token, string destinationPath, string url, bool isSend = true)
        {
            try
            {
                var downloader = new HttpWebRequester();
                // Each callback adds its byte count to the running total shared with skipped
                // files. The percentage is truncated, so 199 of 200 bytes reports 99.
                downloader.DownloadProgressChanged += downloadSize =>
                {
                    CurrentDownloadSize += downloadSize;
                    var downloadProgress = (int)Math.Truncate((double) CurrentDownloadSize / (double) DownloadTotalSize * 100);
                    this.OnInstallProgress(downloadProgress, CurrentDownloadSize);
                };
                await downloader.DownloadFileByHttpWebRequest(token, destinationPath, url, isSend);
                return true;
            }
            catch (OperationCanceledException)
            {
                // This is rethrown so the caller's handler reports a stop rather than an error.
                throw;
            }
            catch (Exception ex)
            {
                OnInstallError(new UpdateErrorData((int) UpdateErrorType.SetupDownloader, "SD_" + url, ex));
                return false;
            }
        }

        protected override void OnInstallProgress(int progress, long downloadSize)
        {
            base.OnInstallProgress(progress, downloadSize);
        }

        public override void Init(IList<string> fileList, string downloadPath)
        {
            _FullDownloadUrlList = fileList;
            _DownloadPath = downloadPath;
        }

        public override void Start()
        {
            // The call is fire-and-forget, so the bool result is discarded and outcomes arrive
            // only through the install events.
            _ = Task.Run(new Func<Task<bool>>(GameInstallerDownloadByHttpWebRequestAsync));
        }

        public override void Stop()
        {
            // The source is null until a run has started, so this does nothing before the first
            // Start.
            _CancellationTokenSource?.Cancel();
        }

        public override void Resume()
        {
            // This reruns the whole method. Files already complete on disk are skipped by the size
            // check, and the others are downloaded again.
            _ = Task.Run(new Func<Task<bool>>(GameInstallerDownloadByHttpWebRequestAsync));
        }

        public override void CheckInstallerSize()
        {
            _ = Task.Run(new Func<Task>(GetInstallerFileSize));
        }

        public override void Dispose()
        {
            Stop();
        }

        public override void Pause()
        {
            _CancellationTokenSource?.Cancel();
        }

        private async Task GetInstallerFileSize()
        {
        }
    }
}

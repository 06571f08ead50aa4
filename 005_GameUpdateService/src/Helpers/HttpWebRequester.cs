/*
 * Wraps HttpWebRequest for three jobs: reading remote file sizes from Content-Length, resumable
 * downloads that append to a partial local file using a Range header, and downloading a file to
 * hash it. Every request comes from CreateHttpWebRequest, so all of them share the 60-second
 * timeout. Downloads report progress through DownloadProgressChanged as byte deltas: the existing
 * local size first, then a negative amount if an oversized file is discarded, then each chunk.
 * GetFileTotalSize and GetHashValueFileByHttpWebRequest log failures and return null, while the
 * other two public methods log and rethrow.
 */
using GameUpdateService.Updaters;
using AldeNo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace GameUpdateService.Helpers
{
    public class HttpWebRequester
    {
        /// <summary>
        /// Milliseconds, set as each request's Timeout, so 60 seconds.
        /// </summary>
        private const int _HttpTimeout = 60000;

        /// <summary>
        /// The argument is a change in bytes, not a running total, and can be negative; summing
        /// every call gives the bytes currently on disk.
        /// </summary>
        public delegate void DownloadProgressDelegate(long downloadSize);
        
        public event DownloadProgressDelegate DownloadProgressChanged;
        
        /// <summary>
        /// URLs are queried one after another. A null list gives an empty map, null entries are
        /// skipped, and any failure, including cancellation, is logged and turns the whole result
        /// into null rather than a partial map.
        /// </summary>
        public async Task<Dictionary<string,long>> GetFileTotalSize(IList<string> urls, CancellationToken token)
        {
            var fileSizeDictionary = new Dictionary<string, long>();

            if (urls == null)
                return fileSizeDictionary;

            try
            {
                foreach (var url in urls)
                {
                    if (url != null)
                    {
                        // A repeated URL is queried again, and its later length overwrites the
                        // earlier one.
                        if (!fileSizeDictionary.ContainsKey(url))
                        {
                            // Task.Run has an overload for async delegates that unwraps the inner
                            // task, so result is the long length itself.
                            var result = await Task.Run(() => GetContentLengthFromUrlAsync(url));

                            fileSizeDictionary.Add(url, result);
                        }
                        else
                        {
                            fileSizeDictionary[url] = await Task.Run(() => GetContentLengthFromUrlAsync(url));
                        }
                        
                        // Cancellation is checked only after a URL's request has finished. The
                        // exception thrown here is caught below and becomes a null result.
                        if (token.IsCancellationRequested)
                            token.ThrowIfCancellationRequested();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return null;
            }

            return fileSizeDictionary;
        }

        /// <summary>
        /// HttpWebResponse.ContentLength is -1 when the server sends no Content-Length header, so
        /// callers can receive -1. Errors are logged and rethrown.
        /// </summary>
        public async Task<long> GetContentLengthFromUrlAsync(string url)
        {
            long length = 0;
            try
            {
                using (WebResponse resp = await CreateHttpWebRequest(url).GetResponseAsync())
                {
                    length = ((HttpWebResponse)resp).ContentLength;
                }
            }
            catch(WebException ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }
           
            return length;
        }
        /// <summary>
        /// The single factory for requests, so every call gets the same timeout.
        /// </summary>
        private HttpWebRequest CreateHttpWebRequest(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = _HttpTimeout;
            return request;
        }
                   

        /// <summary>
        /// Example: with a 3000-byte local file and a 10000-byte remote file, 3000 is reported, the
        /// range starts at 3000, and the remaining 7000 bytes are appended in chunks of up to 4096.
        /// With a 12000-byte local file, the file is deleted, -12000 is reported, and the download
        /// starts from 0.
        /// </summary>
        public async Task DownloadFileByHttpWebRequest(CancellationToken cancellationToken, string downloadFilePath, string url, bool isSendProgress = true)
        {
            long localFileSize = 0;

            try
            {
                //파일이 이미 존재하는지 확인하고, 존재하는 파일의 사이즈를 자운로드 시작위치로 활용.
                var logFi = new FileInfo(downloadFilePath);

                var dir = Path.GetDirectoryName(logFi.FullName);

                // If the directory is missing, the file cannot exist, so the download starts from
                // byte 0.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    localFileSize = 0;
                }
                else if (logFi.Exists)
                {
                    localFileSize = logFi.Length;

                    // The local size is reported before the remote comparison, so a file that is
                    // already complete still counts toward progress.
                    if (isSendProgress)
                    {
                        DownloadProgressChanged?.Invoke(localFileSize);
                    }

                    //이미 다운로드 받았을 때는 리턴. 
                    var remoteFileSize = await GetContentLengthFromUrlAsync(url);
                    if (remoteFileSize == localFileSize)
                    {
                        return;
                    }

                    // The remoteFileSize >= 0 guard means an unknown length (-1) never causes the
                    // local file to be deleted.
                    if (remoteFileSize >= 0 && localFileSize > remoteFileSize)
                    {
                        File.Delete(downloadFilePath);
                        if (isSendProgress)
                        {
                            DownloadProgressChanged?.Invoke(-localFileSize);
                        }
                        localFileSize = 0;
                    }
                }

                // This is the last explicit check. From here on, cancellation is seen only through
                // the token passed to ReadAsync and WriteAsync.
                cancellationToken.ThrowIfCancellationRequested();
                
                var webRequest = CreateHttpWebRequest(url);

                // AddRange with a single offset asks for bytes from that offset to the end; an
                // offset of 0 requests the whole file.
                webRequest.AddRange(localFileSize);

                // Append mode is what makes resuming work; a local file longer than the remote one
                // was removed above.
                using (var saveFileStream = new FileStream(downloadFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var httpWebResponse = webRequest.GetResponse())
                using (var respStream = httpWebResponse.GetResponseStream())
                {
                    var buffer = new byte[4096];
                    int bytesRead;
                    while ((bytesRead = await respStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await saveFileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                        if (isSendProgress)
                        {
                            DownloadProgressChanged?.Invoke(bytesRead);
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // The exception is rethrown after logging. The partly written file stays on disk,
                // so the next call resumes from its length.
                Logger.Instance.Error(ex);
                throw;
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Downloads to tempPath plus ".zip" and hashes the downloaded or decompressed file; returns
        /// null on any failure or cancellation.
        /// </summary>
        public async Task<string> GetHashValueFileByHttpWebRequest(CancellationToken cancellationToken, string url, string tempPath)
        {
            try
            {
                var webRequest = CreateHttpWebRequest(url);
                // Abort lets cancellation interrupt the blocking GetResponse or a read. The
                // resulting exception is caught below and gives null.
                cancellationToken.Register(webRequest.Abort);
                string hashValue = null;

                using (var saveFileStream = new FileStream(tempPath + ".zip", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var httpWebResponse = webRequest.GetResponse())
                using (var respStream = httpWebResponse.GetResponseStream())
                {
                    var buffer = new byte[4096];

                    int bytesRead;
                    while ((bytesRead = await respStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await saveFileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                    }
                }

                // The choice depends only on the URL text. For a URL without ".zip", the raw
                // download, still named tempPath plus ".zip", is the file that gets hashed.
                if (url.Contains(".zip"))
                {
                    FilePatchHelper.DeCompressFiles(tempPath + ".zip", tempPath);
                    hashValue = FilePatchHelper.MakeFileHash(tempPath);
                }
                else
                {
                    hashValue = FilePatchHelper.MakeFileHash(tempPath + ".zip");
                }

                // File.Delete does not throw for a missing file, so removing tempPath is harmless
                // when nothing was extracted.
                File.Delete(tempPath + ".zip");
                File.Delete(tempPath);
                return hashValue;
            }
            catch (OperationCanceledException ex)
            {
                Logger.Instance.Error(ex);
                return null;
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(ex);
                return null;
            }
        }
    }
}

// Stand-in for the Kamuse grid downloader SDK: a job's files are downloaded over plain HTTP (with
// resume by Range), and the SDK's job, progress, size-check and error callbacks are raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Kamuse
{
    public enum eGDX_RESULT
    {
        GDXE_OK = 0,
        GDXE_SDK_ALREADY_LOADED = 1,
        GDXE_ERROR_INIT_FAILED = 2,
        GDXE_ERROR_INVALID_JOB = 3
    }

    public struct ST_GDX_ENGINE_UPDATE_INITIALIZE { public long TotalSize; }
    public struct ST_GDX_ENGINE_UPDATE_PROGRESS { public long RecvSize; }
    public struct ST_GDX_DOWNLOAD_DATA { public string Name; }
    public struct ST_GDX_DOWNLOAD_DATA_PROGRESS { public long RecvSize; }
    public struct ST_GDX_JOB_INITIALIZE { public ulong TotalSize; public int FileCount; }
    public struct ST_GDX_JOB_PROGRESSEX { public ulong FileRecvSize; public ulong TotalSize; public float Percent; }
    public struct ST_GDX_JOB_COMPLETE { public ulong TotalSize; }
    public struct ST_GDX_JOB_FILE_COMPLETE { public string FilePath; public ulong FileSize; }
    public struct ST_GDX_JOB_ERROR { public int ErrorType; public string DetailInfo; }

    public delegate void GdxEventHandler();
    public delegate void GdxEngineInitializeHandler(ref ST_GDX_ENGINE_UPDATE_INITIALIZE data);
    public delegate void GdxEngineProgressHandler(ref ST_GDX_ENGINE_UPDATE_PROGRESS data);
    public delegate void GdxDataHandler(ref ST_GDX_DOWNLOAD_DATA data);
    public delegate void GdxDataProgressHandler(ref ST_GDX_DOWNLOAD_DATA_PROGRESS data);
    public delegate void GdxSizeHandler(long size);
    public delegate void GdxJobHandler(int job);
    public delegate void GdxJobInitializeHandler(int job, ref ST_GDX_JOB_INITIALIZE data);
    public delegate void GdxJobProgressHandler(int job, ref ST_GDX_JOB_PROGRESSEX data);
    public delegate void GdxJobCompleteHandler(int job, ref ST_GDX_JOB_COMPLETE data);
    public delegate void GdxJobFileCompleteHandler(int job, ref ST_GDX_JOB_FILE_COMPLETE data);
    public delegate void GdxJobErrorHandler(int job, ref ST_GDX_JOB_ERROR data);

    public static class GridDownload
    {
        private class Job
        {
            public readonly List<(string Url, string Path)> Files = new List<(string, string)>();
            public CancellationTokenSource Cancel;
            public bool AskResume, Resume = true;
        }

        private static readonly HttpClient Client = new HttpClient();
        private static readonly Dictionary<int, Job> Jobs = new Dictionary<int, Job>();
        private static readonly List<string> SizeCheckUrls = new List<string>();
        private static bool _Loaded;
        private static int _NextJob;

        public static event GdxEngineInitializeHandler OnEngineUpdateInitialized;
        public static event GdxEventHandler OnEngineUpdateCompleted;
        public static event GdxEngineProgressHandler OnEngineUpdateProgress;
        public static event GdxEventHandler OnEngineUpdateCreateDirFailed;
        public static event GdxEventHandler OnEngineUpdateFailed;
        public static event GdxDataProgressHandler OnDataDownloadProgress;
        public static event GdxDataHandler OnDataDownloadCompleted;
        public static event GdxEventHandler OnDataDownloadFailed;
        public static event GdxSizeHandler OnFileSizeCheckCompleted;
        public static event GdxEventHandler OnFileSizeCheckFailed;
        public static event GdxJobInitializeHandler OnJobInitialized;
        public static event GdxJobProgressHandler OnJobProgress;
        public static event GdxJobCompleteHandler OnJobCompleted;
        public static event GdxJobFileCompleteHandler OnJobFileCompleted;
        public static event GdxJobErrorHandler OnJobError;
        public static event GdxJobHandler OnJobRequestResume;

        public static string Config { get; private set; }

        public static eGDX_RESULT Initailize()
        {
            if (_Loaded)
                return eGDX_RESULT.GDXE_SDK_ALREADY_LOADED;
            _Loaded = true;
            return eGDX_RESULT.GDXE_OK;
        }

        public static void SetConfig(string configName) => Config = configName;

        public static eGDX_RESULT CreateJob(ref int job, string jobName, string accountName)
        {
            lock (Jobs)
            {
                job = ++_NextJob;
                Jobs[job] = new Job();
            }
            return eGDX_RESULT.GDXE_OK;
        }

        public static eGDX_RESULT AddFile(int job, string url, string downloadPath, string fileName)
        {
            var j = Find(job);
            if (j == null)
                return eGDX_RESULT.GDXE_ERROR_INVALID_JOB;
            j.Files.Add((url, Path.Combine(downloadPath, fileName)));
            return eGDX_RESULT.GDXE_OK;
        }

        /// <summary>
        /// When a file of the job is already partly there, ask (OnJobRequestResume) before starting.
        /// </summary>
        public static void SetResumeAsk(int job)
        {
            var j = Find(job);
            if (j != null)
                j.AskResume = true;
        }

        public static void SetResume(int job, bool making, bool retry)
        {
            var j = Find(job);
            if (j != null)
                j.Resume = making;
        }

        public static eGDX_RESULT StartJob(int job, bool start)
        {
            var j = Find(job);
            if (j == null)
                return eGDX_RESULT.GDXE_ERROR_INVALID_JOB;
            if (!start)
                return eGDX_RESULT.GDXE_OK;
            j.Cancel = new CancellationTokenSource();
            var token = j.Cancel.Token;
            Task.Run(() => RunJob(job, j, token));
            return eGDX_RESULT.GDXE_OK;
        }

        public static void StopStop(int job) => Find(job)?.Cancel?.Cancel();

        public static void DestroyJob(int job)
        {
            StopStop(job);
            lock (Jobs)
            {
                Jobs.Remove(job);
            }
        }

        public static void AddFileSizeCheck(string url)
        {
            lock (SizeCheckUrls)
            {
                SizeCheckUrls.Add(url);
            }
        }

        public static void StartFileSizeCheck()
        {
            List<string> urls;
            lock (SizeCheckUrls)
            {
                urls = SizeCheckUrls.ToList();
                SizeCheckUrls.Clear();
            }
            Task.Run(async () =>
            {
                try
                {
                    long total = 0;
                    foreach (var url in urls)
                        total += await GetLength(url, CancellationToken.None);
                    OnFileSizeCheckCompleted?.Invoke(total);
                }
                catch (Exception)
                {
                    OnFileSizeCheckFailed?.Invoke();
                }
            });
        }

        private static Job Find(int job)
        {
            lock (Jobs)
            {
                return Jobs.TryGetValue(job, out var j) ? j : null;
            }
        }

        private static async Task<long> GetLength(string url, CancellationToken token)
        {
            using (var response = await Client.SendAsync(new HttpRequestMessage(HttpMethod.Head, url), token))
            {
                response.EnsureSuccessStatusCode();
                return response.Content.Headers.ContentLength ?? 0;
            }
        }

        private static async Task RunJob(int job, Job j, CancellationToken token)
        {
            try
            {
                if (j.AskResume && j.Files.Any(f => File.Exists(f.Path)))
                    OnJobRequestResume?.Invoke(job);

                var sizes = new List<long>();
                foreach (var file in j.Files)
                    sizes.Add(await GetLength(file.Url, token));
                var init = new ST_GDX_JOB_INITIALIZE { TotalSize = (ulong)sizes.Sum(), FileCount = j.Files.Count };
                OnJobInitialized?.Invoke(job, ref init);

                ulong received = 0;
                for (var i = 0; i < j.Files.Count; i++)
                {
                    var (url, path) = j.Files[i];
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    long have = j.Resume && File.Exists(path) ? new System.IO.FileInfo(path).Length : 0;
                    if (have > sizes[i])
                        have = 0;
                    received += (ulong)have;
                    if (have < sizes[i])
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, url);
                        if (have > 0)
                            request.Headers.Range = new RangeHeaderValue(have, null);
                        using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                        using (var output = new FileStream(path, have > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                        {
                            response.EnsureSuccessStatusCode();
                            var input = await response.Content.ReadAsStreamAsync(token);
                            var buffer = new byte[65536];
                            int read;
                            while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                            {
                                await output.WriteAsync(buffer, 0, read, token);
                                received += (ulong)read;
                                var progress = new ST_GDX_JOB_PROGRESSEX { FileRecvSize = received, TotalSize = init.TotalSize, Percent = init.TotalSize == 0 ? 100 : received * 100f / init.TotalSize };
                                OnJobProgress?.Invoke(job, ref progress);
                            }
                        }
                    }
                    var fileComplete = new ST_GDX_JOB_FILE_COMPLETE { FilePath = path, FileSize = (ulong)sizes[i] };
                    OnJobFileCompleted?.Invoke(job, ref fileComplete);
                }

                var complete = new ST_GDX_JOB_COMPLETE { TotalSize = init.TotalSize };
                OnJobCompleted?.Invoke(job, ref complete);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                var error = new ST_GDX_JOB_ERROR { ErrorType = e is HttpRequestException ? 1 : 2, DetailInfo = e.Message };
                OnJobError?.Invoke(job, ref error);
            }
        }
    }
}

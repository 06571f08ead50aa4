/*
 * Public entry point that wires the logger, network, packing, ping and result modules together and
 * runs long jobs in the background. The constructor creates every module with a reference back to
 * this object, and the setters forward configuration and callbacks to them. Download, recovery and
 * packing each reset the shared result info, run on the thread pool and end in WorkingCallback,
 * which logs and reports the result. IsEndDownload and IsEndPacking let the caller poll, and the
 * Stop methods forward cancellation.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using static PRIRAVIO.Lineage1.NetworkModule;

namespace PRIRAVIO.Lineage1
{
    //클라이언트 코드->외부 네트워크->L1Update.dll->로컬파일->L1Updater_log->L1패킹 
    public partial class L1UpdateProvider
    {
        private NetworkModule m_networkModule;
        private PackingModule m_packingModule;
        private NCPingModule m_ncpingModule;
        /// <summary>
        /// Kept here so IsDevServer can answer; SetServerType also passes the type to the network
        /// module and the dev flag to the packing module.
        /// </summary>
        private ServerType m_serverType;
        private LogManager m_logManager;
        /// <summary>
        /// Collects the errors of the current job; each of the four start methods resets it before
        /// its job begins.
        /// </summary>
        private ResultInfo m_resultInfo;
        private ResultInfoCallback m_resultInfoCallback;
        /// <summary>
        /// The default working folder is the current directory. SetWorkingPath always keeps a
        /// trailing separator, because other paths are built by concatenation.
        /// </summary>
        string m_workingPath = "." + System.IO.Path.DirectorySeparatorChar;

        public void SetServerType(ServerType serverType)
        {
            m_serverType = serverType;
            m_networkModule.SetServerType(serverType);
            m_packingModule.SetDevServer(IsDevServer());
        }

        public void SetPackingVersion(PackingVersion version)
        {
            m_packingModule.SetPackingVersion(version);
        }

        public void SetUpdateHost(string hostName)
        {
            m_networkModule.SetUpdateHost(hostName);
        }

        public bool IsDevServer()
        {
            // Five server types count as development servers; every other one, including TEST,
            // does not.
            return m_serverType == ServerType.DEV_ALPHA || m_serverType == ServerType.DEV_BETA || m_serverType == ServerType.SANDBOX_BETA
                || m_serverType == ServerType.DEV_REMASTER_ALPHA|| m_serverType == ServerType.DEV_REMASTER_BETA;
        }

        public void SetDownloadProgress(StatusProgress downloadProgress)
        {
            m_networkModule.SetDownloadProgress(downloadProgress);
        }

        public void SetPackingProgress(StatusProgress packingProgress)
        {
            m_packingModule.SetPackingProgress(packingProgress);
        }

        public void SetOptimizingProgress(StatusProgress optimizingProgress)
        {
            m_packingModule.SetOptimizingProgress(optimizingProgress);
        }

        public void SetFinishInfoCallback(FinishInfoCallback finishInfoCallback)
        {
            m_networkModule.SetFinishInfoCallback(finishInfoCallback);
            m_packingModule.SetFinishInfoCallback(finishInfoCallback);
        }

        /// <summary>
        /// Every module is built here, so the setters have a target on any new instance.
        /// </summary>
        public L1UpdateProvider()
        {
            m_logManager = new LogManager(this);
            m_networkModule = new NetworkModule(this);
            m_packingModule = new PackingModule(this);
            m_ncpingModule = new NCPingModule(this);
            m_resultInfo = new ResultInfo(this);
        }

        public void SetResultInfoCallback(ResultInfoCallback callback)
        {
            m_resultInfoCallback = callback;
        }

        public delegate void AsyncDelegateCaller();
        public delegate void WorkingCallbackDelegate(IAsyncResult result);

        public void StartDownload()
        {
            m_resultInfo.Reset();
            // Any exception from the download is handed to SendException instead of faulting the
            // task.
            AsyncDelegateCaller task = (()=> 
            {
                try
                {
                    m_networkModule.DownloadFromUpdateD(false);
                }
                catch(Exception)
                {
                    m_networkModule.SendException();
                }
            });
            // ContinueWith runs WorkingCallback once the task ends, whether it succeeded or
            // faulted. Task implements IAsyncResult, which lets WorkingCallback serve as the
            // continuation.
            Task.Run(() => task()).ContinueWith(WorkingCallback);
        }

        /// <summary>
        /// Same flow as StartDownload, except that it passes true to DownloadFromUpdateD.
        /// </summary>
        public void StartDownloadForTesting()
        {
            m_resultInfo.Reset();
            AsyncDelegateCaller task = (() =>
            {
                try
                {
                    m_networkModule.DownloadFromUpdateD(true);
                }
                catch (Exception)
                {
                    m_networkModule.SendException();
                }
            });
            Task.Run(() => task()).ContinueWith(WorkingCallback);
        }

        /// <summary>
        /// Runs on the worker thread after the task ends. It logs the last error, invokes the
        /// result callback, then waits on the finished task so its exception is rethrown.
        /// </summary>
        public void WorkingCallback(IAsyncResult result)
        {
            PrintLog(m_resultInfo.GetLastError().GetMessage());
            m_resultInfoCallback?.Invoke(m_resultInfo);
            ((Task)result).GetAwaiter().GetResult();
        }

        public LineageUpdateOverview GetUpdateOverview()
        {
            LineageUpdateOverview overview = new LineageUpdateOverview();
            DownloadInfo downloadInfo = m_networkModule.GetFileCount();
            // The download count is main plus resource files. The packing count adds the pack
            // files reported through the network module to the packing module's own count.
            overview.DownloadFileCount = downloadInfo.MainFileCount + downloadInfo.ResFileCount;
            overview.PackingFileCount = downloadInfo.PackFileCount + m_packingModule.GetFileCount();
            return overview;
        }

        public LineageRecoveryOverview GetRecoveryOverview()
        {
            LineageRecoveryOverview overview = new LineageRecoveryOverview();
            overview.RecoveryFileCount = m_networkModule.GetRecoveryFileCount();
            return overview;
        }

        /// <summary>
        /// Runs RecoveryExecutableFiles in the background with the same reset, error handling and
        /// callback as StartDownload.
        /// </summary>
        public void RestoreExecutableFiles()
        {
            m_resultInfo.Reset();
            AsyncDelegateCaller task = (() =>
            {
                try
                {
                    m_networkModule.RecoveryExecutableFiles();
                }
                catch (Exception)
                {
                    m_networkModule.SendException();
                }
            });
            Task.Run(() => task()).ContinueWith(WorkingCallback);
        }

        public bool IsEndDownload()
        {
            return m_networkModule.IsEndDownload();
        }

        public void StopDownload()
        {
            m_networkModule.StopDownload();
        }

        public bool IsUsedNCPing()
        {
            return m_ncpingModule.IsNCPingUse();
        }

        public void SetNCPingToUse(bool isUsed)
        {
            m_ncpingModule.SetNCPing(isUsed);
        }

        public void StartPacking()
        {
            m_resultInfo.Reset();
            // Unlike the other starters, exceptions from packing are not caught here. They surface
            // from the task in WorkingCallback.
            AsyncDelegateCaller task = m_packingModule.StartPacking;
            Task.Run(() => task()).ContinueWith(WorkingCallback);
        }

        public bool IsEndPacking()
        {
            return m_packingModule.IsEndPacking();
        }

        public void StopPacking()
        {
            m_packingModule.StopPacking();
        }

        public void SetWorkingPath(string workingPath)
        {
            // Example: "C:\Game" becomes "C:\Game\", and a path already ending in the separator is
            // kept. A null argument throws here.
            if (!workingPath.EndsWith(System.IO.Path.DirectorySeparatorChar))
            {
                workingPath += System.IO.Path.DirectorySeparatorChar;
            }
            // LogManager reads this on every line, so later log lines go to the new folder at
            // once.
            m_workingPath = workingPath;
        }

        public string GetWorkingPath()
        {
            return m_workingPath;
        }

        public void PrintLog(string text)
        {
            m_logManager.PrintLine(text);
        }

        /// <summary>
        /// The parameter order here is level, code, message, which differs from the code, message,
        /// level order of the modules' AddException calls.
        /// </summary>
        public void AddExceptionalStatus(ExceptionLevel level, ExceptionCode currentStatus, string message)
        {
            m_resultInfo.AddException(level, currentStatus, message);
        }

        public ExceptionInfo GetLastError()
        {
            return m_resultInfo.GetLastError();
        }

        public ArrayList GetErrors()
        {
            return m_resultInfo.GetErrors();
        }
    }


}

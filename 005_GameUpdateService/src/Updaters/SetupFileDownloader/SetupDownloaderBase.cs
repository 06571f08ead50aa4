/*
 * Supplies the event plumbing that setup-file downloaders share. Subclasses implement init, start,
 * stop, pause, resume and size checking, then call the protected On... helpers to raise start,
 * progress, prepare, stop, complete, size and error events, which are typed with GameUpdaterBase's
 * delegates. Error reporting stops the download first, then turns any attached exception into a
 * Win32-style error code and a message suffix.
 */
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GameUpdateService.Updaters.SetupFileDownloader
{
	internal abstract class SetupDownloaderBase : ISetupFileDownloader
	{
		public event GameUpdaterBase.UpdateStartDelegate InstallStart;

		public event GameUpdaterBase.UpdateProgressDelegate InstallProgress;

		public event GameUpdaterBase.UpdateErrorDelegate InstallError;

		public event GameUpdaterBase.UpdatePrepareDelegate InstallPrepare;

		public event GameUpdaterBase.UpdateStopDelegate InstallStop;

		public event GameUpdaterBase.UpdateCompleteDelegate InstallComplete;

		public event GameUpdaterBase.CheckInstallerSizeDelegate CheckInstallerSizeCheck;

		protected IList<string> _FullDownloadUrlList;
		protected string _DownloadPath;

		protected long CurrentDownloadSize { get; set; }
		protected long DownloadTotalSize { get; set; }

		public abstract void Init(IList<string> fileList, string downloadPath);

		public abstract void Start();

		public abstract void Stop();

		public abstract void Pause();

		public abstract void Resume();

		public abstract void CheckInstallerSize();

		public abstract void Dispose();

		protected virtual void OnInstallStart()
		{
			// The count is reset before InstallStart fires, so a restarted download begins
			// counting from zero.
			CurrentDownloadSize = 0;
			InstallStart?.Invoke();
		}

		protected virtual void OnInstallProgress(int progress, long currentDownloadSize)
		{
			InstallProgress?.Invoke(progress, currentDownloadSize);
		}

		protected virtual void OnInstallError(UpdateErrorData errorData)
		{
			// Stop runs before the error is reported, so InstallError handlers see a halted
			// download.
			Stop();

			var errorCode = errorData.ErrorCode;
			string errMsg = errorData.ErrorMessage;

			if (errorData.ErrorException != null)
			{
				int convertedErrorCode;
				// The low 16 bits of the HRESULT carry the Win32 code; for example, 0x80070005 &
				// 0xFFFF gives 5.
				int win32ErrorCode = Marshal.GetHRForException(errorData.ErrorException) & 0xFFFF;

				// The code is replaced only when the converter recognises it, but the raw Win32
				// code is appended to the message either way, for example "Write failed (5)".
				if (Win32ErrorConverter.ConvertWin32ErrorToUpdateError(win32ErrorCode, out convertedErrorCode))
				{
					errorCode = convertedErrorCode;
				}

				errMsg = string.Format("{0} ({1})", errorData.ErrorMessage, win32ErrorCode);
			}

			InstallError?.Invoke(errorCode, errMsg);
		}

		protected virtual void OnCheckInstallerSize(long installerSize)
		{
			CheckInstallerSizeCheck?.Invoke(installerSize);
		}

		protected virtual void OnInstallPrepare(long downloadSize)
		{
			InstallPrepare?.Invoke(downloadSize);
		}

		protected virtual void OnInstallStop()
		{
			InstallStop?.Invoke();
		}

		protected virtual void OnInstallComplete()
		{
			InstallComplete?.Invoke();
		}
	}
}

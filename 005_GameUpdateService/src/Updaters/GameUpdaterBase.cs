/*
 * Holds the state and events a game updater exposes: the current status pair and the pair before
 * it, download sizes, progress, paths and flags, plus abstract install, update, pause, resume,
 * cancel and file-check operations for subclasses to supply. Properties that views bind to go
 * through the MvvmLight Set helper, so PropertyChanged fires only when a value actually changes.
 * The protected On... helpers raise the public events for progress, status, errors, common notices
 * and install results. Game must be assigned before InstallPath is used, because that property
 * reads and writes Game.InstallPath directly.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GameUpdateService.Updaters
{
	public abstract class GameUpdaterBase : ObservableObject, IGameUpdater
	{
		protected const int DueTime = 500;

		private UpdaterStatus _Status;

		private UpdaterSubStatus _SubStatus;

		/// <summary>
		/// _PreStatus and _PreSubStatus hold the pair that was in effect before the most recent
		/// status change; subclasses decide when they are updated.
		/// </summary>
		private UpdaterStatus _PreStatus;

		private UpdaterSubStatus _PreSubStatus;

		private bool _ShowProgressIndicator;

		private double _ProgressIndicatorPosition;

		private float _Progress;

		private double _CurrentDownloadSize;

		private double _DownloadTotalSize;

		private bool _IsPreparingWork;

		private Game _Game;

		private string _currentActivityId;

		private UpdaterPropertyBag _propertyBag;

		public abstract bool CheckInstalled();

		public abstract Task<GameUpdateStatus> CheckUpdateAsync();

		public abstract void MoveNextSubStatus();

		public abstract void ResetStatus();

		public abstract void CheckGame();

		public abstract Task InstallGameAsync();

		public abstract Task UpdateGameAsync();

		public abstract Task CheckInstallerSize();

		public abstract Task PauseCurrentActionAsync();

		public abstract Task ResumeCurrentActionAsync();

		public abstract Task CancelCurrentActionAsync();

		public abstract Task FileCheckGameAsync();

		public abstract Task StandbyGameAsync();

		public abstract Task RunGameWorkAsync(UpdaterStatus todoStatus);

		/// <summary>
		/// Logs the step a game work is about to run on this updater; the step itself is run by
		/// RunGameWorkAsync.
		/// </summary>
		public virtual Task ReportStepAsync(UpdaterStatus status)
		{
			AldeNo.Logger.Instance.Info($"[{Game?.GameId}] step {status} ({Status}/{SubStatus})");
			return Task.CompletedTask;
		}

		/// <summary>
		/// Clears an error or hang so that the step can run again.
		/// </summary>
		public virtual void Retry()
		{
			ResetStatus();
		}

		public event EventHandler<UpdaterProgressArgs> ProgressChanged;

		public event EventHandler<StatusChangedArgs> StatusChanged;

		public event EventHandler<ErrorData> ErrorDataEvent;

		public event EventHandler<CommonEventArgs> CommonEvent;

		public event EventHandler<Game> GameInstallCompleted;

		public event EventHandler<long> GameInstallerSizeChecked;

		/// <summary>
		/// Created on first read; assigning null makes the next read create a fresh, empty bag.
		/// </summary>
		public UpdaterPropertyBag PropertyBag
		{
			get { return _propertyBag ?? (_propertyBag = new UpdaterPropertyBag()); }
			set { _propertyBag = value; }
		}

		public Game Game
		{
			get
			{
				return _Game;
			}
			// Null is rejected with ArgumentNullException, so once a value has been assigned,
			// InstallPath can dereference Game.
			set
			{
				_Game = value ?? throw new ArgumentNullException(nameof(value));
			}
		}

		public UpdaterStatus Status
		{
			get
			{
				return this._Status;
			}
			protected set
			{
				// Set raises PropertyChanged for Status only when the new value differs from the
				// stored one.
				Set(() => Status, ref this._Status, value);
			}
		}

		public UpdaterSubStatus SubStatus
		{
			get
			{
				return this._SubStatus;
			}
			protected set
			{
				Set(() => SubStatus, ref this._SubStatus, value);
			}
		}

		public UpdaterStatus PreStatus
		{
			get
			{
				return this._PreStatus;
			}
			protected set
			{
				Set(() => PreStatus, ref this._PreStatus, value);
			}
		}

		public UpdaterSubStatus PreSubStatus
		{
			get
			{
				return this._PreSubStatus;
			}
			protected set
			{
				Set(() => PreSubStatus, ref this._PreSubStatus, value);
			}
		}

		public float Progress
		{
			get
			{
				return this._Progress;
			}
			protected set
			{
				Set(() => Progress, ref this._Progress, value);
			}
		}

		public float DownloadSpeed
		{
			get; protected set;
		}

		public double FileSizeBeforeInstallation { get; set; }

		public double CurrentDownloadSize
		{
			get
			{
				return this._CurrentDownloadSize;
			}
			protected set
			{
				Set(() => CurrentDownloadSize, ref this._CurrentDownloadSize, value);
				// ProgressChanged is raised on every assignment, even when Set finds the value
				// unchanged, so each downloader progress tick reaches listeners along with the
				// current Status and SubStatus.
				OnProgressChanged(new UpdaterProgressArgs(Status, SubStatus, CurrentDownloadSize, DownloadTotalSize));
			}
		}

		public double DownloadTotalSize
		{
			get
			{
				return this._DownloadTotalSize;
			}
			protected set
			{
				// Changes smaller than 0.00001 are ignored entirely, so neither PropertyChanged
				// nor ProgressChanged fires; for example, going from 1024.0 to 1024.000001 does
				// nothing.
				if (Math.Abs(_DownloadTotalSize - value) < 0.00001)
				{
					return;
				}
				Set(() => DownloadTotalSize, ref this._DownloadTotalSize, value);
				OnProgressChanged(new UpdaterProgressArgs(Status, SubStatus, CurrentDownloadSize, DownloadTotalSize));
			}
		}

		public string DownloadPath { get; set; }

		/// <summary>
		/// Reads and writes through to Game.InstallPath, so the value is stored on the Game object
		/// rather than on the updater.
		/// </summary>
		public string InstallPath
		{
			get
			{
				return Game.InstallPath;
			}
			set
			{
				Game.InstallPath = value;
			}
		}

		public string InstallingPath { get; set; }

		public AppLanguage AppLanguage { get; set; }

		public string CurrentVersion { get; set; }

		public bool IsDeleteFilesAfterInstallation { get; set; }

		public IList<string> FullDownloadUrlList { get; set; }

		public bool IsAutoUpdate { get; set; }

		public bool IsInstallerRunning { get; protected set; }

		public string ServiceNetwork { get; set; }

		public string SelfUpdate { get; set; }

		public int TotalLevel { get; protected set; }

		public bool IsLevelUpdatePossibleGameStatus { get; protected set; }

		public bool ShowProgressIndicator
		{
			get
			{
				return this._ShowProgressIndicator;
			}
			protected set
			{
				Set(() => ShowProgressIndicator, ref this._ShowProgressIndicator, value);
			}
		}

		public double ProgressIndicatorPosition
		{
			get
			{
				return this._ProgressIndicatorPosition;
			}
			protected set
			{
				Set(() => ProgressIndicatorPosition, ref this._ProgressIndicatorPosition, value);
			}
		}

		public bool CanStartGame { get; protected set; }

		public bool NeedsLanguagePackageUpdate { get; protected set; }

		public bool IsPreparingWork
		{
			get
			{
				return this._IsPreparingWork;
			}
			protected set
			{
				Set(() => IsPreparingWork, ref this._IsPreparingWork, value);
			}
		}

		public bool ShouldCreateShortcut { get; set; }

		public string LauncherId { get; set; }

		public bool RunOnSite { get; set; }

		public string PatchPath { get; set; }

		public string InstanceId { get; set; }

		public string LauncherGameId { get; set; }

		public string AccountId { get; set; }

		public string Memo { get; set; }

		/// <summary>
		/// Returns false unless a subclass overrides it.
		/// </summary>
		public virtual bool NeedsLanguagePackageUpdateAsync() { return false; }

		public string CurrentActivityId
		{
			get
			{
				// A null or empty id, including after a protected set to null, is replaced on the
				// next read, so with the base CreateActivityId callers get a non-empty id.
				if (string.IsNullOrEmpty(_currentActivityId))
				{
					_currentActivityId = CreateActivityId();
				}
				return _currentActivityId;
			}
			protected set { _currentActivityId = value; }
		}

		/// <summary>
		/// Format "D" gives 32 hex digits in five hyphen-separated groups.
		/// </summary>
		protected virtual string CreateActivityId() => Guid.NewGuid().ToString("D");

		/// <summary>
		/// Callback signatures that downloaders such as SetupDownloaderBase use as event types, so
		/// their callbacks carry plain progress integers and byte counts rather than EventArgs
		/// objects.
		/// </summary>
		public delegate void CheckInstallerSizeDelegate(long fileSize);

		public delegate void RecoverCheckDelegate();

		public delegate void RecoverCheckProgressDelegate(int progress, long downloadSize);

		public delegate void RecoverEndDelegate();

		public delegate void RecoverProgressDelegate(int progress, long downloadSize);

		public delegate void RecoverStartDelegate(long downloadSize);

		public delegate void UpdateCommonEventDelegate(CommonEventArgs common);

		public delegate void UpdateCompleteDelegate();

		public delegate void UpdateErrorDelegate(int errorCode, string errMsg);

		public delegate void UpdatePrepareDelegate(long downloadSize);

		public delegate void UpdateProgressDelegate(int progress, long downloadSize);

		public delegate void UpdateStartDelegate();

		public delegate void UpdateStatusEventDelegate(UpdaterStatus status, UpdaterSubStatus subStatus);

		public delegate void UpdateStopDelegate();

		/// <summary>
		/// Each On... helper uses ?. so raising an event with no subscribers does nothing; the
		/// virtual ones let subclasses wrap the raise, and WindowsGameUpdater adds overloads beside
		/// OnStatusChanged and OnErrorDataEvent.
		/// </summary>
		protected virtual void OnProgressChanged(UpdaterProgressArgs e)
		{
			ProgressChanged?.Invoke(this, e);
		}

		protected virtual void OnCommonEvent(CommonEventArgs what)
		{
			CommonEvent?.Invoke(this, what);
		}

		protected virtual void OnErrorDataEvent(ErrorData datas)
		{
			ErrorDataEvent?.Invoke(this, datas);
		}

		protected virtual void OnStatusChanged(StatusChangedArgs args)
		{
			StatusChanged?.Invoke(this, args);
		}

		/// <summary>
		/// Unlike the helpers above, these are not virtual, so subclasses cannot intercept
		/// install-complete or size-checked notifications.
		/// </summary>
		protected void OnGameInstallCompleted(Game args)
		{
			GameInstallCompleted?.Invoke(this, args);
		}

		protected void OnGameInstallerSizeChecked(long totalSize)
		{
			GameInstallerSizeChecked?.Invoke(this, totalSize);
		}

		public string ServerType { get; set; }
	}
}

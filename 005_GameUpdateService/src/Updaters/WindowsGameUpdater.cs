/*
 * Runs the Windows install flow as a state machine over Status and SubStatus, with transitions
 * funnelled through OnStatusChanged so StatusChanged reports both the old and new pair.
 * InstallGameAsync starts the flow: DownloadInstallerFiles gets a downloader from
 * SetupDownloaderFactory, keeps it in fl for pause, resume and cancel, and maps its callbacks onto
 * sub-statuses. When the download completes, the flow reaches Finalize and ExecuteGameInstaller
 * launches the setup process. A background thread then polls the registry through CheckInstalled
 * until the game appears. Subclasses supply NeedsUpdate, UpdateGameAsync and FileCheckGameAsync.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using GameUpdateService.Exceptions;
using GameUpdateService.Updaters.SetupFileDownloader;
using AldeNo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GameUpdateService.Models;

namespace GameUpdateService.Updaters
{
	public abstract class WindowsGameUpdater : GameUpdaterBase
	{

		/// <summary>
		/// Milliseconds awaited in CheckUpdateAsync and twice in InstallGameAsync.
		/// </summary>
		public const int DelayTime = 100;

		private Thread _CheckGameInstallThread;

		private Process _InstallerProcess;

		/// <summary>
		/// The downloader in use, shared by the install flow, CheckInstallerSize, and pause, resume
		/// and cancel; the install flow sets it to null on completion, after which those calls skip
		/// it.
		/// </summary>
		protected ISetupFileDownloader fl;

		/// <summary>
		/// Cleared before the installer starts and set by DisposeInstallProcess; the polling thread
		/// reads it between registry checks.
		/// </summary>
		private bool _StopCheckInstallCompleteThread;
		protected abstract Task<bool> NeedsUpdate();

		/// <summary>
		/// Relative to DownloadPath; DownloadInstallerFiles replaces the default with the file name
		/// of the detected installer.
		/// </summary>
		protected string InstallerExecutionFilePath = "setup.exe";

		protected WindowsGameUpdater(Game game)
		{
			base.Game = game;
			Status = UpdaterStatus.None;
			SubStatus = UpdaterSubStatus.None;
		}

		protected void ExecuteGameInstaller(IList<string> fullDownloadUrlList)
		{
			// Runs only in the Install/Finalize state, which the download-complete handler reaches
			// by setting Install and then calling MoveNextSubStatus, which advances Install under
			// UpdaterStatus.Install to Finalize.
			if (Status != UpdaterStatus.Install || SubStatus != UpdaterSubStatus.Finalize || fullDownloadUrlList == null || string.IsNullOrEmpty(InstallerExecutionFilePath))
			{
				return;
			}

			var filePath = Path.Combine(DownloadPath, InstallerExecutionFilePath);
			var checkInstallerType = GameInstallHelper.DetectInstallerType(filePath);

			// An unrecognised installer file ends the flow in InstallError without launching
			// anything.
			if (checkInstallerType == InstallerType.None)
			{
				OnStatusChanged(Status, UpdaterSubStatus.InstallError);
				return;
			}

			ProcessStartInfo processStartInfo = null;

			var installerArgs = GameInstallHelper.EvaluateInstallerArgs(Game.InstallArgs, InstallingPath, AppLanguage.LCID, Game.GameId);

			switch (checkInstallerType)
			{
				case InstallerType.InstallShieldSilent:
					// The install path is written into the InstallShield response file first; if
					// that throws, the error is logged, the state becomes InstallError, and the
					// null start info below stops the launch.
					try
					{
						GameInstallHelper.EvaluateInstallPathForIss(filePath, InstallingPath);
						processStartInfo = new ProcessStartInfo(filePath, "/s")
						{
							UseShellExecute = false
						};
					}
					catch (Exception ex)
					{
						AldeNo.Logger.Instance.Error(ex);
						processStartInfo = null;
						OnStatusChanged(Status, UpdaterSubStatus.InstallError);
					}

					break;
				case InstallerType.InstallShieldNormalOrNSIS:
					processStartInfo = new ProcessStartInfo(filePath, installerArgs)
					{
						UseShellExecute = false
					};

					break;
				case InstallerType.MSI:
					string args = "/i \"" + filePath + "\" " + installerArgs;

					processStartInfo = new ProcessStartInfo("msiexec.exe", args);

					break;
			}

			if (processStartInfo == null)
			{
				return;
			}

			_StopCheckInstallCompleteThread = false;
			processStartInfo.UseShellExecute = false;
			// Stderr is redirected because any line written to it is treated as an installer
			// failure.
			processStartInfo.RedirectStandardError = true;
			_InstallerProcess = new Process
			{
				StartInfo = processStartInfo,
				EnableRaisingEvents = true
			};

			_InstallerProcess.Exited += InstallerProcessExited;
			_InstallerProcess.ErrorDataReceived += InstallerProcess_ErrorDataReceived;

			try
			{
				// A Win32Exception from Start is reported as error code 12 and returns without
				// changing status or starting the polling thread.
				IsInstallerRunning = _InstallerProcess.Start();
			}
			catch (Win32Exception ex)
			{
				OnErrorDataEvent(ErrorType.Argument, "SetupFileProcessStartError", 12, $"{filePath}", ex);
				return;
			}

			_InstallerProcess.BeginErrorReadLine();

			CheckGameInstallThreadFunc();
		}

		protected void OnErrorDataEvent(ErrorType type, string errorType, int errorCode, string errorMessage = null, Exception innerException = null)
		{
			var e = new ErrorData
			{
				Type = type,
				ExceptionInfo = innerException,
				ActivityId = CurrentActivityId,
				Game = Game,
				ErrorType = errorType,
				ErrorCode = errorCode,
				ErrorDetailMsg = errorMessage ?? string.Empty
			};

			OnErrorDataEvent(e);
		}

		private void InstallerProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// A null Data marks the end of the stderr stream, not an error.
			if (e.Data == null)
			{
				return;
			}

			Logger.Instance.Info(e.Data);
			// Disposing sets the stop flag, so the polling thread ends at its next check;
			// MoveNextSubStatus then turns the InstallError state into a reset to None/None.
			DisposeInstallProcess();

			OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.InstallError);
			MoveNextSubStatus();
		}

		private void InstallerProcessExited(object sender, EventArgs e)
		{
			Logger.Instance.Info("InstallerProcessExited");

			// 설치 완료
			// 설치 파일 제거
			if (CheckInstalled() && IsDeleteFilesAfterInstallation)
			{
				Task.Run(() =>
				{
					foreach (var itemUrl in FullDownloadUrlList)
					{
						string fileName = Path.GetFileName(itemUrl);

						if (string.IsNullOrEmpty(DownloadPath) || string.IsNullOrEmpty(fileName))
						{
							continue;
						}

						string filePath = Path.Combine(DownloadPath, fileName);

						if (File.Exists(filePath))
						{
							try
							{
								File.Delete(filePath);
							}
							catch (Exception ex)
							{
								OnErrorDataEvent(ErrorType.Argument, "SetupFileProcessDeleteError", 26, $"{nameof(InstallerProcessExited)}", ex);
								Logger.Instance.Error(ex);
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// Detaches the handlers and drops the Process reference without killing the process; the
		/// polling thread is not joined, but exits at its next stop-flag check.
		/// </summary>
		private void DisposeInstallProcess()
		{
			if (_InstallerProcess != null)
			{
				_InstallerProcess.Exited -= InstallerProcessExited;
				_InstallerProcess.ErrorDataReceived -= InstallerProcess_ErrorDataReceived;
				_InstallerProcess = null;
			}

			IsInstallerRunning = false;
			_StopCheckInstallCompleteThread = true;
			_CheckGameInstallThread = null;
		}

		/// <summary>
		/// A non-forced call is skipped when the requested pair equals PreStatus and PreSubStatus.
		/// A forced call resets the previous pair to None, so after ResetStatus, the plain
		/// OnStatusChanged(None, None) that CheckGame makes is skipped.
		/// </summary>
		protected virtual void OnStatusChanged(UpdaterStatus status, UpdaterSubStatus subStatus, bool isForce = false)
		{
			if ((PreStatus == status) && (PreSubStatus == subStatus) && !isForce)
			{
				return;
			}

			Logger.Instance.Debug($"GameId [{Game.GameId}] [({PreStatus} {PreSubStatus})] -> [({status}) ({subStatus})]");

			if (isForce)
			{
				PreStatus = UpdaterStatus.None;
				PreSubStatus = UpdaterSubStatus.None;
			}
			else
			{
				PreStatus = Status;
				PreSubStatus = SubStatus;
			}

			Status = status;
			SubStatus = subStatus;

			base.OnStatusChanged(new StatusChangedArgs
			{
				ActivityId = CurrentActivityId,
				Game = Game,
				Status = Status,
				SubStatus = SubStatus,
				PreviousStatus = PreStatus,
				PreviousSubStatus = PreSubStatus,
				Properties = PropertyBag.ToDictionary()
			});
		}

		/// <summary>
		/// The result arrives only through GameInstallerSizeChecked: the checked size on success,
		/// or 0 on any downloader error. The returned task is already complete, and the new
		/// downloader replaces whatever fl held.
		/// </summary>
		public override Task CheckInstallerSize()
		{
			fl = SetupDownloaderFactory.Creator(Game);
			fl.Init(FullDownloadUrlList, DownloadPath);

			fl.CheckInstallerSizeCheck += size =>
			{
				fl.Dispose();
				OnGameInstallerSizeChecked(size);
			};

			fl.InstallError += (i, s) =>
			{
				fl.Dispose();
				OnGameInstallerSizeChecked(0L);
			};

			fl.CheckInstallerSize();

			return Task.CompletedTask;
		}

		public override bool CheckInstalled()
		{
			string checkPath = string.Empty;

			try
			{
				// Looks up the game id under the region's registry root; on a hit, checkPath holds
				// the install path, which is copied onto Game.
				if (!RegistryHelper.ExistsRegistry(Game.GameId, Game.ServiceRegion.RegistryRoot, out checkPath))
				{
					if (Game.AlternativeRegistrySubKeys != null && Game.AlternativeRegistrySubKeys.Count > 0)
					{
						foreach (var key in Game.AlternativeRegistrySubKeys)
						{
							if (string.IsNullOrWhiteSpace(key))
							{
								continue;
							}

							// Each alternative entry is a key path ending in a value name, split
							// like a file path: "A\B\C" gives key "A\B" and value "C".
							var registryKey = Path.GetDirectoryName(key);
							var registryValue = Path.GetFileName(key);

							if (RegistryHelper.ExistsRegistry(registryValue, registryKey, out checkPath))
							{
								Logger.Instance.Info($"Found AlternativeRegistrySubKey - {key}");
								// A match is written to the game's own registry entry; if that
								// write fails, the game counts as not installed.
								var isSetRegistry = RegistryHelper.CreateInstalledGameToRegistry(Game.GameId, Game.ServiceRegion.RegistryRoot, checkPath);
								if (!isSetRegistry)
								{
									Logger.Instance.Info($"Writing Registry failed - {Game.GameId}");

									return false;
								}

								InstallPath = checkPath;
								return true;
							}
						}
					}

					return false;
				}

				InstallPath = checkPath;

				return true;
			}
			catch (Exception ex)
			{
				// Any exception is reported as error code 29 along with the path found so far, and
				// the game is treated as not installed.
				var ex2 = new GameUpdaterException(this, ex, "RegisteredGamePath " + checkPath);
				OnErrorDataEvent(ErrorType.Game, "NCLauncherError", 29, $"{nameof(CheckInstalled)}", ex2);
				return false;
			}
		}

		/// <summary>
		/// Polls every 2 seconds; completion wins over the stop flag, since the flag is checked
		/// after the install check. A background thread, so a setup that never registers the game
		/// does not keep the launcher's process alive.
		/// </summary>
		private void CheckGameInstallThreadFunc()
		{
			_CheckGameInstallThread = new Thread(() =>
			{
				while (true)
				{
					// CheckInstalled and CompleteGameInstallation run on this thread, so the
					// property and status events they cause are raised off the caller's thread.
					if (CheckInstalled())
					{
						CompleteGameInstallation();
						return;
					}

					if (_StopCheckInstallCompleteThread)
					{
						break;
					}

					Thread.Sleep(2 * 1000);
				}
			}) { IsBackground = true };

			_CheckGameInstallThread.Start();
		}

		private void CompleteGameInstallation()
		{
			Progress = 0f;
			OnStatusChanged(Status, UpdaterSubStatus.Complete);
			DisposeInstallProcess();
			OnGameInstallCompleted(Game);
		}

		public override void MoveNextSubStatus()
		{
			// None and End have no successor, so calls in those states do nothing; this keeps the
			// None/Interrupted state that CancelCurrentActionAsync leaves until ResetStatus runs.
			if (Status == UpdaterStatus.None || Status == UpdaterStatus.End)
			{
				return;
			}

			var sub = (int)SubStatus;
			var status = Status;
			var subStatus = SubStatus;

			// 마지막 Reset
			switch (SubStatus)
			{
				// Error and interrupted sub-statuses reset to None/None instead of advancing.
				case UpdaterSubStatus.InstallError:
				case UpdaterSubStatus.Interrupted:
				case UpdaterSubStatus.FileCheckError:
					ResetStatus();
					return;
				case UpdaterSubStatus.End:
					return;
			}

			switch (SubStatus)
			{
				case UpdaterSubStatus.None:
				case UpdaterSubStatus.Prepare:
				case UpdaterSubStatus.Download:
				case UpdaterSubStatus.Verify:
					// These advance to the enum member whose numeric value is one higher, parsed
					// from the number's string form.
					sub = sub + 1;
					subStatus = (UpdaterSubStatus)Enum.Parse(typeof(UpdaterSubStatus), sub.ToString());
					break;
				case UpdaterSubStatus.Install:
					// Under Update, Install skips Finalize and goes to FileCheckComplete; every
					// other status goes to Finalize.
					subStatus = (Status == UpdaterStatus.Update) ? UpdaterSubStatus.FileCheckComplete : UpdaterSubStatus.Finalize;
					break;
				case UpdaterSubStatus.Finalize:
					// Finalize ends the pass: Install moves on to Update with Complete, Update
					// moves to End, and Repair and FileCheck go back to None; any other status
					// leaves the state untouched.
					subStatus = UpdaterSubStatus.Complete;
					switch (Status)
					{
						case UpdaterStatus.Install:
							status = UpdaterStatus.Update;
							break;
						case UpdaterStatus.Update:
							status = UpdaterStatus.End;
							break;
						case UpdaterStatus.Repair:
							status = UpdaterStatus.None;
							break;
						case UpdaterStatus.FileCheck:
							status = UpdaterStatus.None;
							break;
						default:
							return;
					}
					break;
			}

			OnStatusChanged(status, subStatus);
		}

		public override void ResetStatus()
		{
			// Forced, so the reset publishes even when the state already reads None/None; Progress
			// is cleared after the event.
			OnStatusChanged(UpdaterStatus.None, UpdaterSubStatus.None, true);
			Progress = 0;
		}

		public override void CheckGame()
		{
			if (Status != UpdaterStatus.None)
			{
				return;
			}

			OnStatusChanged(UpdaterStatus.None, UpdaterSubStatus.None);

			if (CheckInstalled() == false)
			{
				OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.None);
			}
		}

		public override async Task<GameUpdateStatus> CheckUpdateAsync()
		{
			// Standby returns at once without touching the registry. Otherwise the answer is
			// Install when the game is not registered, which also sets Install/None; Update when
			// NeedsUpdate or NeedsLanguagePackageUpdate is true; and Latest in any other case.
			if (Status == UpdaterStatus.Standby)
			{
				return GameUpdateStatus.Standby;
			}

			await Task.Delay(DelayTime);

			var executeButtonType = GameUpdateStatus.Install;

			if (CheckInstalled())
			{
				executeButtonType = GameUpdateStatus.Latest;

				var needsUpdate = await NeedsUpdate();

				if (needsUpdate || NeedsLanguagePackageUpdate)
				{
					executeButtonType = GameUpdateStatus.Update;
				}
			}
			else
			{
				OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.None);
			}

			return executeButtonType;
		}

		public override Task PauseCurrentActionAsync()
		{
			// Marks work as preparing and halts the downloader in fl, if there is one; when fl is
			// null, only the flags change.
			IsPreparingWork = true;
			ShowProgressIndicator = false;

			fl?.Stop();

			return Task.CompletedTask;
		}

		public override Task ResumeCurrentActionAsync()
		{
			IsPreparingWork = true;

			fl?.Resume();

			return Task.CompletedTask;
		}

		public override async Task StandbyGameAsync()
		{
			// A running flow is paused first; the forced change then keeps SubStatus, publishes
			// unconditionally, and reports the previous pair as None.
			if (Status != UpdaterStatus.None)
			{
				await PauseCurrentActionAsync();
				IsPreparingWork = false;
			}

			Progress = 0;
			OnStatusChanged(UpdaterStatus.Standby, SubStatus, true);
		}

		public override Task CancelCurrentActionAsync()
		{
			Progress = 0;
			OnStatusChanged(UpdaterStatus.None, UpdaterSubStatus.Interrupted);

			fl?.Stop();
			ShowProgressIndicator = false;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Publishes two transitions, Complete under the current status and then End/None, with
		/// CanStartGame set between them so End listeners see it as true.
		/// </summary>
		protected void TransitionFinishState()
		{
			ShowProgressIndicator = false;
			OnStatusChanged(Status, UpdaterSubStatus.Complete);
			CanStartGame = true;

			OnStatusChanged(UpdaterStatus.End, UpdaterSubStatus.None);
		}

		public override async Task InstallGameAsync()
		{
			await Task.Delay(DelayTime);

			// The pre-install size estimate seeds DownloadTotalSize, raising ProgressChanged if it
			// differs, before the forced Install/None is published.
			DownloadTotalSize = FileSizeBeforeInstallation;
			OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.None, true);

			await Task.Delay(DelayTime);

			DownloadInstallerFiles();
		}

		public override async Task RunGameWorkAsync(UpdaterStatus todoStatus)
		{
			// GameStart is raised before dispatch, so it fires even for an unsupported status that
			// then throws; only Install, Update and FileCheck are accepted.
			OnCommonEvent(new CommonEventArgs { What = CommonParameterType.GameStart });
			switch (todoStatus)
			{
				case UpdaterStatus.Install:
					await InstallGameAsync();
					break;
				case UpdaterStatus.Update:
					await UpdateGameAsync();
					break;
				case UpdaterStatus.FileCheck:
					await FileCheckGameAsync();
					break;
				default:
					throw new ArgumentOutOfRangeException("todoStatus", todoStatus, null);
			}

		}

		protected virtual void DownloadInstallerFiles()
		{
			if (Status != UpdaterStatus.Install)
			{
				return;
			}

			var installerFullName = FileHelper.GetInstallerTypeFileName(FullDownloadUrlList);
			if (installerFullName == null)
			{
				OnStatusChanged(Status, UpdaterSubStatus.InstallError);
				return;
			}

			// Only the file name is kept, because ExecuteGameInstaller combines it with
			// DownloadPath.
			InstallerExecutionFilePath = Path.GetFileName(installerFullName);

			fl = SetupDownloaderFactory.Creator(Game);
			fl.Init(FullDownloadUrlList, DownloadPath);
			fl.Start();
			// The handlers map downloader callbacks onto sub-statuses: start to Prepare, prepare
			// to Downloading with the total size, progress to size and percentage, error to
			// InstallError, and stop to a forced End.
			fl.InstallStart += () =>
			{
				OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.Prepare);
			};
			fl.InstallPrepare += downloadSize =>
			{
				DownloadTotalSize = downloadSize;
				OnStatusChanged(Status, UpdaterSubStatus.Downloading);
			};
			fl.InstallStop += () =>
			{
				OnStatusChanged(Status, UpdaterSubStatus.End, true);
			};
			fl.InstallProgress += (progress, downloadSize) =>
			{
				CurrentDownloadSize = downloadSize;
				Progress = progress;
			};
			fl.InstallError += (errorCode, errMsg) =>
			{
				OnErrorDataEvent(ErrorType.Argument, "SetupFileDownloaderError", errorCode, errMsg);
				Progress = 0;

				OnStatusChanged(Status, UpdaterSubStatus.InstallError);
			};

			fl.InstallComplete += () =>
			{
				// fl is cleared first so pause, resume and cancel no longer reach the finished
				// downloader; the state then goes to Install, advances to Finalize, and the
				// installer is launched.
				fl = null;

				OnStatusChanged(Status, UpdaterSubStatus.Install);
				MoveNextSubStatus();

				ExecuteGameInstaller(FullDownloadUrlList);
			};
		}

		protected void InitializeUpdateCondition()
		{
			IsPreparingWork = false;
			Progress = 0;
			NeedsLanguagePackageUpdate = false;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Core;
using GalaSoft.MvvmLight.Command;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using AldeNo;
using ElneRex.Extensions;
using ElneRex.Helpers;
using ElneRex.Models;
using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// View model for the install options window. It works out the game's download and installed
    /// sizes and sets the install and download folders. It checks free disk space to enable the
    /// install command, and on install it copies the chosen options to the game's updater.
    /// </summary>
    public class GameInstallOptionViewModel : WindowViewModelBase
    {
        private static int TaskTimeout;

        private string _DownloadFilePath;
        private bool _CanDownloadGame;
        private string _InstallFilePath;
        private string _DownloadGameSize;
        private string _InstalledGameSize;
        private bool _CanInstallGame;
        private bool _IsDeleteInstallFiles;
        private bool _IsMakeShortcut;
        private ICommand _InstallGameCommand;
        private bool _IsCheckingFileSize;
        private IReadOnlyList<AppLanguage> _GameLanguages;
        private AppLanguage _SelectedGameLanguage;

        /// <summary>
        /// Read once, when the instance is created, from the game selected at that moment; both
        /// path setters append it to the folder they are given.
        /// </summary>
        private readonly string _gameFolderName = LauncherManager.Instance.SelectedGame.GameName;

        public GameInstallOptionViewModel()
        {
            // In design mode only an empty language list is set: no command is created and no
            // sizes or paths are loaded.
            if (IsInDesignModeStatic)
            {
                GameLanguages = new List<AppLanguage>();

                return;
            }

            // Blocks until initialization finishes, so the command, sizes, paths and languages are
            // all set when the constructor returns.
            Task.Run(InitializeAsync).Wait();
        }

        public IReadOnlyList<AppLanguage> GameLanguages
        {
            get
            {
                return _GameLanguages;
            }

            set
            {
                _GameLanguages = value;
            }
        }

        public AppLanguage SelectedGameLanguage
        {
            get
            {
                return _SelectedGameLanguage;
            }

            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(() => SelectedGameLanguage, ref _SelectedGameLanguage, value);
            }
        }

        public Game SelectedGame => LauncherManager.Instance.SelectedGame;

        public string DownloadGameSize
        {
            get
            {
                return _DownloadGameSize;
            }

            set
            {
                Set(() => DownloadGameSize, ref _DownloadGameSize, value);
            }
        }

        public string InstalledGameSize
        {
            get
            {
                return _InstalledGameSize;
            }

            set
            {
                Set(() => InstalledGameSize, ref _InstalledGameSize, value);
            }
        }

        public ICommand InstallGameCommand
        {
            get
            {
                return _InstallGameCommand;
            }

            set
            {
                Set(() => InstallGameCommand, ref _InstallGameCommand, value);
            }
        }

        public bool IsDeleteInstallFiles
        {
            get
            {
                return _IsDeleteInstallFiles;
            }

            set
            {
                Set(() => IsDeleteInstallFiles, ref _IsDeleteInstallFiles, value);
            }
        }

        public bool CanInstallGame
        {
            get
            {
                return _CanInstallGame;
            }

            set
            {
                // The cast needs InstallGameCommand to be a non-null RelayCommand;
                // RefreshGameSizeAsync creates it before anything sets this property. Raising
                // CanExecuteChanged makes bound controls call CanExecuteInstallGame again.
                Set(() => CanInstallGame, ref _CanInstallGame, value);
                ((RelayCommand)InstallGameCommand).RaiseCanExecuteChanged();
            }
        }

        public bool CanDownloadGame
        {
            get
            {
                return _CanDownloadGame;
            }

            set
            {
                Set(() => CanDownloadGame, ref _CanDownloadGame, value);
                ((RelayCommand)InstallGameCommand).RaiseCanExecuteChanged();
            }
        }

        public string GameTitle => SelectedGame.GameName;

        public bool IsMakeShortcut
        {
            get
            {
                return _IsMakeShortcut;
            }

            set
            {
                Set(() => IsMakeShortcut, ref _IsMakeShortcut, value);
            }
        }

        public string InstallFilePath
        {
            get
            {
                return _InstallFilePath;
            }

            set
            {
                // The value is a parent folder. For example, "D:\Games" becomes "D:\Games\" plus
                // the game name. The getter returns this combined path, not the value that was
                // assigned.
                string path = Path.Combine(value, _gameFolderName);

                // Throws before any state changes, so an invalid path leaves the field, the
                // updater and the space flags as they were.
                ValidatePath(path);

                Set(() => InstallFilePath, ref _InstallFilePath, path);

                SelectedGame.Updater.InstallPath = path;

                // Recomputes the space flags for the new folder; while only one of the two paths
                // is set, this returns early.
                SetDefaultOptions();
            }
        }

        public string DownloadFilePath
        {
            get
            {
                return _DownloadFilePath;
            }

            set
            {
                string path = Path.Combine(value, _gameFolderName);

                ValidatePath(path);

                Set(() => DownloadFilePath, ref _DownloadFilePath, path);

                SelectedGame.Updater.DownloadPath = path;

                SetDefaultOptions();
            }
        }

        public bool IsCheckingFileSize
        {
            get
            {
                return _IsCheckingFileSize;
            }

            set
            {
                Set(() => IsCheckingFileSize, ref _IsCheckingFileSize, value);
            }
        }

        private void ValidatePath(string path)
        {
            if (!PathHelper.IsValidPath(path))
            {
                // The invalid path itself is the exception message.
                throw new ArgumentException(path);
            }
        }

        private void SetDefaultOptions()
        {
            Logger.Instance.Debug(EmbeddedStrings.ReadString(10310));

            // Both folders are needed to judge free space; during initialization the install path
            // is set first, so its call stops here.
            if (string.IsNullOrEmpty(DownloadFilePath) || string.IsNullOrEmpty(InstallFilePath))
            {
                return;
            }

            // The install side needs the size of the files before installation; the download side
            // needs the full download size.
            GameFolderSpace installSpace = new GameFolderSpace(InstallFilePath, (long)SelectedGame.Updater.FileSizeBeforeInstallation);

            GameFolderSpace downloadSpace = new GameFolderSpace(DownloadFilePath, SelectedGame.FullDownloadSize);

            // On one drive the download and the install must fit together. For example, a 10 GB
            // install plus a 4 GB download needs more than 14 GB free, and both flags get the same
            // result.
            if (installSpace.IsSameDrive(downloadSpace))
            {
                double freeSpace = Convert.ToDouble(installSpace.AvailableFreeSpace);
                GameFolderSpace combinedSpace = installSpace.Sum(downloadSpace);

                // The comparison is strict, so free space exactly equal to the need disables both.
                CanInstallGame = CanDownloadGame = freeSpace > combinedSpace.Size;
            }
            else
            {
                // On separate drives each folder is checked only against its own size, so one flag
                // can be true while the other is false.
                double installFreeSpace = Convert.ToDouble(installSpace.AvailableFreeSpace);
                double downloadFreeSpace = Convert.ToDouble(downloadSpace.AvailableFreeSpace);

                CanInstallGame = (installFreeSpace > installSpace.Size);
                CanDownloadGame = (downloadFreeSpace > downloadSpace.Size);
            }

            InstalledGameSize = CustomTools.ConvertSizeToString(SelectedGame.Updater.FileSizeBeforeInstallation, ResourceReader.ReadInt32(2596));
            DownloadGameSize = CustomTools.ConvertSizeToString(SelectedGame.FullDownloadSize, ResourceReader.ReadInt32(2600));

            Logger.Instance.Debug(EmbeddedStrings.ReadString(10373));
        }

        private async Task RefreshGameSizeAsync()
        {
            Logger.Instance.Debug(EmbeddedStrings.ReadString(43273));

            // Created first because the CanInstallGame and CanDownloadGame setters cast this
            // command and raise its CanExecuteChanged.
            InstallGameCommand = new RelayCommand(InstallGame, CanExecuteInstallGame);

            long totalSize = await GetTotalGameSizeAsync();

            // The size is stored before the paths are set because SetDefaultOptions reads it. A
            // total of zero or less falls back to the full download size.
            SelectedGame.Updater.FileSizeBeforeInstallation = totalSize <= 0 ? SelectedGame.FullDownloadSize : totalSize;
            // Both saved folders go through the setters, which append the game folder and validate
            // it; an invalid saved path throws out of initialization. The download path is set
            // second, so its call to SetDefaultOptions is the one that computes the flags.
            InstallFilePath = AppSettings.InstallPath;
            DownloadFilePath = AppSettings.DownloadPath;
            IsDeleteInstallFiles = ResourceReader.ReadInt32(11432) != 0;
            IsMakeShortcut = ResourceReader.ReadInt32(11436) != 0;

            // Single-language games leave GameLanguages null and no language selected, so
            // InstallGame skips saving a language setting.
            if (SelectedGame.IsMultiLanguage)
            {
                GameLanguages = SelectedGame.AppLanguages.ToList();
                // First throws if a multi-language game has an empty language list.
                SelectedGameLanguage = GameLanguages.First();

                Logger.Instance.Debug(EmbeddedStrings.ReadString(43336));
            }
        }

        private bool CanExecuteInstallGame()
        {
            // The install command runs only when both the install and download folders have room.
            return CanDownloadGame && CanInstallGame;
        }

        private async Task<long> GetTotalGameSizeAsync()
        {
            long totalSize = 0L;

            try
            {
                Logger.Instance.Debug(EmbeddedStrings.ReadString(43395));

                // With no download URLs the stored full download size is used without asking the
                // server; the finally block still runs.
                if (SelectedGame.Updater.FullDownloadUrlList == null || SelectedGame.Updater.FullDownloadUrlList.Count == 0)
                {
                    return SelectedGame.FullDownloadSize;
                }

                IsCheckingFileSize = true;

                TaskCompletionSource<long> completionSource = new TaskCompletionSource<long>();
                CancellationTokenSource cancellationSource = new CancellationTokenSource();

                // Unwrap gives the completion source's task at once, so the timeout race below
                // starts while the size request is still running.
                Task<long> sizeTask = Task.Run<Task<long>>(async () =>
                {
                    Dictionary<string, long> fileSizes = await GameFileSizeChecker.Instance.GetFileSizesAsync(SelectedGame.Updater.FullDownloadUrlList, cancellationSource.Token);
                    // Sets the captured local, so the method's final return gives this sum. For
                    // example, files of 100 and 250 bytes give 350.
                    completionSource.TrySetResult(totalSize = fileSizes.Values.Sum(size => size));
                    return completionSource.Task;
                }, cancellationSource.Token).Unwrap();

                // Task.Delay's int argument is in milliseconds. If the delay finishes first, the
                // size request counts as timed out.
                Task completedTask = await Task.WhenAny(sizeTask, Task.Delay(ResourceReader.ReadInt32(11496), cancellationSource.Token));
                if (completedTask != sizeTask)
                {
                    throw new TimeoutException();
                }

                // Awaited so that an exception from the size request reaches the catch below.
                await sizeTask;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // Any failure, including the timeout, falls back to asking the updater for the
                // installer size.
                return await GetInstalledGameSizeAsync();
            }
            finally
            {
                // Runs on every exit path, including the early return and the fallback, so the
                // checking flag is always cleared.
                IsCheckingFileSize = false;
                Logger.Instance.Debug(EmbeddedStrings.ReadString(43452));
            }

            return totalSize;
        }

        private async Task<long> GetInstalledGameSizeAsync()
        {
            long installedSize = 0L;

            try
            {
                Logger.Instance.Debug(EmbeddedStrings.ReadString(43505));

                TaskCompletionSource<long> completionSource = new TaskCompletionSource<long>();
                CancellationTokenSource cancellationSource = new CancellationTokenSource();

                // Without Unwrap, this await gives the inner task only after CheckInstallerSize
                // has completed, so the timeout below covers just the wait for the size event that
                // follows.
                Task<long> sizeTask = await Task.Run<Task<long>>(async () =>
                {
                    // Subscribed before the check starts, so an event raised during the check is
                    // still caught. TrySetResult ignores any later events once a result is set.
                    SelectedGame.Updater.GameInstallerSizeChecked += (sender, size) => completionSource.TrySetResult(installedSize = size);
                    await SelectedGame.Updater.CheckInstallerSize();
                    return completionSource.Task;
                }, cancellationSource.Token);

                Task completedTask = await Task.WhenAny(sizeTask, Task.Delay(ResourceReader.ReadInt32(11580), cancellationSource.Token));
                if (completedTask != sizeTask)
                {
                    throw new TimeoutException();
                }

                await sizeTask;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // Any failure or timeout here falls back to the full download size.
                return SelectedGame.FullDownloadSize;
            }

            return installedSize;
        }

        private void InstallGame()
        {
            // The updater receives the options from the checkboxes before the install message is
            // sent.
            SelectedGame.Updater.ShouldCreateShortcut = IsMakeShortcut;
            SelectedGame.Updater.IsDeleteFilesAfterInstallation = IsDeleteInstallFiles;
            // The cast throws InvalidCastException if the registered provider is a different
            // ILauncherServiceProvider implementation.
            LauncherServiceLocator locator = (LauncherServiceLocator)CommonServiceLocator.ServiceLocator.Current.GetInstance<ILauncherServiceProvider>();
            // Enum.GetName gives null for a value that is not a defined ServiceNetworks member.
            SelectedGame.Updater.ServiceNetwork = Enum.GetName(typeof(ServiceNetworks), locator.ServiceNetwork);

            IGameUpdater gameUpdater = SelectedGame.Updater;
            // Only the Test network takes the first string; every other network takes the second.
            string serverType = locator.ServiceNetwork == ServiceNetworks.Test ? EmbeddedStrings.ReadString(10437) : EmbeddedStrings.ReadString(10432);
            gameUpdater.ServerType = serverType;

            if (SelectedGameLanguage != null)
            {
                SelectedGame.Updater.AppLanguage = SelectedGameLanguage;

                // The chosen language is saved per game, keyed by the game's code.
                Settings.GameSetting gameSetting = new Settings.GameSetting();
                gameSetting.GameId = SelectedGame.GetCode();
                gameSetting.Language = SelectedGameLanguage.Code;
                gameSetting.IsLanguageChanged = ResourceReader.ReadInt32(2620) != 0;
                AppSettings.SaveGameSetting(gameSetting);
            }

            // Sent last, so whatever handles this message finds the updater's options, network,
            // server type and language already set.
            MessengerInstance.Send<string>(EmbeddedStrings.ReadString(10444));
        }

        private async Task InitializeAsync()
        {
            // Runs on a thread-pool thread, because the constructor starts it with Task.Run and
            // waits for it.
            await RefreshGameSizeAsync();
        }
    }
}

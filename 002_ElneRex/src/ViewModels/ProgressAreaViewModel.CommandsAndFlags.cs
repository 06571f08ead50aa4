/*
 * Exposes the progress area's commands and display flags as bindable properties, plus a few
 * helpers built around GameUpdater. Most properties keep a private field and assign it through the
 * base class's Set, passing a lambda that names the property. The auto-properties skip Set.
 * GameUpdater drives the helpers: CreateProgressPresenter picks a presenter by its runtime type,
 * UpdateProgressRing reads its ShowProgressIndicator, InitializeAsync refreshes status only when
 * it is set, and StartFireAndForget passes its game id to GameWorkManager.Instance.
 * ConvertToRegionCode turns a region enum into the string form that gets stored.
 */
namespace ElneRex.ViewModels
{
    using Core;
    using Fenberia.Controls;
    using Fenberia.Data;
    using ElneRex.Models;
    using ElneRex.Helpers;
    using NP.Sdk;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;

    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// The setter hands Set a lambda naming the property rather than a string literal, so
        /// renaming the property keeps the reported name in step. The same getter/setter pair
        /// repeats for each command down to CancelStandbyCommand.
        /// </summary>
        public System.Windows.Input.ICommand InstallGameCommand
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
        public System.Windows.Input.ICommand UpdateGameCommand
        {
            get
            {
                return _UpdateGameCommand;
            }
            set
            {
                Set(() => UpdateGameCommand, ref _UpdateGameCommand, value);
            }
        }
        public System.Windows.Input.ICommand StopGameCommand
        {
            get
            {
                return _StopGameCommand;
            }
            set
            {
                Set(() => StopGameCommand, ref _StopGameCommand, value);
            }
        }
        public System.Windows.Input.ICommand StopInstallCommand
        {
            get
            {
                return _StopInstallCommand;
            }
            set
            {
                Set(() => StopInstallCommand, ref _StopInstallCommand, value);
            }
        }
        public System.Windows.Input.ICommand ResumeInstallCommand
        {
            get
            {
                return _ResumeInstallCommand;
            }
            set
            {
                Set(() => ResumeInstallCommand, ref _ResumeInstallCommand, value);
            }
        }
        public System.Windows.Input.ICommand CancelInstallCommand
        {
            get
            {
                return _CancelInstallCommand;
            }
            set
            {
                Set(() => CancelInstallCommand, ref _CancelInstallCommand, value);
            }
        }
        public System.Windows.Input.ICommand StopUpdateCommand
        {
            get
            {
                return _StopUpdateCommand;
            }
            set
            {
                Set(() => StopUpdateCommand, ref _StopUpdateCommand, value);
            }
        }
        public System.Windows.Input.ICommand ResumeUpdateCommand
        {
            get
            {
                return _ResumeUpdateCommand;
            }
            set
            {
                Set(() => ResumeUpdateCommand, ref _ResumeUpdateCommand, value);
            }
        }
        public System.Windows.Input.ICommand StopRecoverCommand
        {
            get
            {
                return _StopRecoverCommand;
            }
            set
            {
                Set(() => StopRecoverCommand, ref _StopRecoverCommand, value);
            }
        }
        public System.Windows.Input.ICommand ResumeRecoverCommand
        {
            get
            {
                return _ResumeRecoverCommand;
            }
            set
            {
                Set(() => ResumeRecoverCommand, ref _ResumeRecoverCommand, value);
            }
        }
        public System.Windows.Input.ICommand StartGameCommand
        {
            get
            {
                return _StartGameCommand;
            }
            set
            {
                Set(() => StartGameCommand, ref _StartGameCommand, value);
            }
        }
        public System.Windows.Input.ICommand CancelFileCheckCommand
        {
            get
            {
                return _CancelFileCheckCommand;
            }
            set
            {
                Set(() => CancelFileCheckCommand, ref _CancelFileCheckCommand, value);
            }
        }
        public System.Windows.Input.ICommand FileCheckCommand
        {
            get
            {
                return _FileCheckCommand;
            }
            set
            {
                Set(() => FileCheckCommand, ref _FileCheckCommand, value);
            }
        }
        public Fenberia.Data.GameGroup SelectedGameGroup
        {
            get
            {
                return selectedGameGroup;
            }
            set
            {
                Set(() => SelectedGameGroup, ref selectedGameGroup, value);
            }
        }
        /// <summary>
        /// Unlike its neighbours, this is an auto-property, so assigning it never goes through Set.
        /// </summary>
        public System.Windows.Input.ICommand FindGameCommand { get; set; }
        public System.Windows.Input.ICommand CancelStandbyCommand
        {
            get
            {
                return _CancelStandbyCommand;
            }
            set
            {
                Set(() => CancelStandbyCommand, ref _CancelStandbyCommand, value);
            }
        }
        /// <summary>
        /// The value lives in the field extraState and is typed object, so any object can be
        /// assigned here, not only text.
        /// </summary>
        public object FileCheckTooltip
        {
            get
            {
                return extraState;
            }
            set
            {
                Set(() => FileCheckTooltip, ref extraState, value);
            }
        }
        public bool ShowProgressRing
        {
            get
            {
                return showProgressRing;
            }
            set
            {
                Set(() => ShowProgressRing, ref showProgressRing, value);
            }
        }
        /// <summary>
        /// Backed by hasCheckedFiles, so any code that reads or writes that field sees and changes
        /// this flag as well.
        /// </summary>
        public bool ShowDownloadSizeText
        {
            get
            {
                return hasCheckedFiles;
            }
            set
            {
                Set(() => ShowDownloadSizeText, ref hasCheckedFiles, value);
            }
        }
        /// <summary>
        /// Backed by recoverPending, so writes to either name change the same value.
        /// </summary>
        public bool ShowPercentText
        {
            get
            {
                return recoverPending;
            }
            set
            {
                Set(() => ShowPercentText, ref recoverPending, value);
            }
        }
        /// <summary>
        /// Backed by installPending, so setting ShowFileCheck and setting installPending directly
        /// affect one shared value.
        /// </summary>
        public bool ShowFileCheck
        {
            get
            {
                return installPending;
            }
            set
            {
                Set(() => ShowFileCheck, ref installPending, value);
            }
        }

        /// <summary>
        /// Chooses the presenter from the updater's runtime type. A US4GameUpdater gets a
        /// DownloadProgressPresenter, and every other updater, including null, falls through to
        /// GameProgressPresenter. Subclasses may override this to add kinds, and the check order
        /// matters only if a new type derives from US4GameUpdater.
        /// </summary>
        protected virtual ElneRex.Services.IGameProgressPresenter CreateProgressPresenter(Fenberia.Data.IGameUpdater gameUpdater)
        {
            if (gameUpdater is GameUpdateService.US4GameUpdater)
                return new DownloadProgressPresenter(gameUpdater);
            return new GameProgressPresenter(gameUpdater);
        }

        /// <summary>
        /// A false argument always hides the ring. True only allows showing it: the result comes
        /// from RefreshDownloadState. For example, UpdateProgressRing() with GameUpdater null sets
        /// ShowProgressRing to false, and with an updater whose ShowProgressIndicator is true it
        /// sets it to true.
        /// </summary>
        private void UpdateProgressRing(bool show = true)
        {
            if (!show)
                this.ShowProgressRing = false;
            else
                this.ShowProgressRing = RefreshDownloadState();
        }

        /// <summary>
        /// True while the updater shows download progress; false without an updater.
        /// </summary>
        private bool RefreshDownloadState()
        {
            // The && short-circuits, so ShowProgressIndicator is never read when GameUpdater is
            // null and no NullReferenceException can occur.
            return GameUpdater != null && GameUpdater.ShowProgressIndicator;
        }

        /// <summary>
        /// Hides the progress ring of a running update.
        /// </summary>
        public System.Threading.Tasks.Task HideUpdateInProgressControltAsync()
        {
            // Passing false skips RefreshDownloadState, so the ring is hidden whatever the updater
            // currently reports.
            UpdateProgressRing(false);
            // All work is synchronous, so the returned task is already complete and an awaiting
            // caller resumes immediately.
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await that does not complete
        /// synchronously, and callers cannot await it or observe when the status refresh finishes.
        /// </summary>
        private async void InitializeAsync()
        {
            // Without an updater there is no status to refresh, so the method ends without doing
            // anything.
            if (GameUpdater != null)
                await UpdateStatusAsync();
        }

        private void StartFireAndForget()
        {
            // The null-conditional chain passes a null game id when either GameUpdater or its Game
            // is null, rather than throwing here. The call is not awaited, so this method returns
            // without waiting for the launch.
            GameWorkManager.Instance.LaunchGameAsync(GameUpdater?.Game?.GameId);
        }

        /// <summary>
        /// The saved code of a region; null for None.
        /// </summary>
        private static string ConvertToRegionCode(GameRegionCode gameRegionCode)
        {
            // For any value other than None, Enum.ToString yields the member name, or the numeric
            // value as text when the value is not a defined member.
            return gameRegionCode == GameRegionCode.None ? null : gameRegionCode.ToString();
        }

        /// <summary>
        /// Backing fields for the one-line properties below. The strings start as null, the bools
        /// as false and downloadProgress as 0 until something assigns them.
        /// </summary>
        private string languageParameter, gameUpdateEndMessage, startGameButtonString, updateState, startLauncherButtonStatus, currentGameName, commonParameterName;
        private bool isEnableMainBtn, isFullReinstallation, isEqualGameStatus, hasUpdateError, canCancel;
        private float downloadProgress;

        /// <summary>
        /// These expression-bodied properties follow the same Set pattern as the longer ones above,
        /// each paired with the field of matching name.
        /// </summary>
        public string LanguageParameter { get => languageParameter; set => Set(() => LanguageParameter, ref languageParameter, value); }
        public string GameUpdateEndMessage { get => gameUpdateEndMessage; set => Set(() => GameUpdateEndMessage, ref gameUpdateEndMessage, value); }
        public string StartGameButtonString { get => startGameButtonString; set => Set(() => StartGameButtonString, ref startGameButtonString, value); }
        public string UpdateState { get => updateState; set => Set(() => UpdateState, ref updateState, value); }
        public string StartLauncherButtonStatus { get => startLauncherButtonStatus; set => Set(() => StartLauncherButtonStatus, ref startLauncherButtonStatus, value); }
        public string CurrentGameName { get => currentGameName; set => Set(() => CurrentGameName, ref currentGameName, value); }
        public string CommonParameterName { get => commonParameterName; set => Set(() => CommonParameterName, ref commonParameterName, value); }
        public bool IsEnableMainBtn { get => isEnableMainBtn; set => Set(() => IsEnableMainBtn, ref isEnableMainBtn, value); }
        public bool IsFullReinstallation { get => isFullReinstallation; set => Set(() => IsFullReinstallation, ref isFullReinstallation, value); }
        public bool IsEqualGameStatus { get => isEqualGameStatus; set => Set(() => IsEqualGameStatus, ref isEqualGameStatus, value); }
        public bool HasUpdateError { get => hasUpdateError; set => Set(() => HasUpdateError, ref hasUpdateError, value); }
        public bool CanCancel { get => canCancel; set => Set(() => CanCancel, ref canCancel, value); }
        /// <summary>
        /// DownloadProgress is a float and the setter does not clamp it, so whatever range the
        /// caller assigns is passed through unchanged.
        /// </summary>
        public float DownloadProgress { get => downloadProgress; set => Set(() => DownloadProgress, ref downloadProgress, value); }

        /// <summary>
        /// These command properties are auto-properties, so they hold whatever ICommand is assigned
        /// and reassigning them does not pass through Set.
        /// </summary>
        public System.Windows.Input.ICommand InitializeCommand { get; set; }
        public System.Windows.Input.ICommand StartCommand { get; set; }
        /// <summary>
        /// Commands the hosting window hands over by key (see ExecuteCommand).
        /// </summary>
        public System.Windows.Input.ICommand KillGameGuardCommand { get; set; }
        /// <summary>
        /// Like KillGameGuardCommand, these are plain auto-properties and stay null until assigned.
        /// </summary>
        public System.Windows.Input.ICommand KillNgrvGuardCommand { get; set; }
        public System.Windows.Input.ICommand GoTargetGameCommand { get; set; }
        public System.Windows.Input.ICommand CreateProcessCommand { get; set; }
        public System.Windows.Input.ICommand CreateMassiveCommand { get; set; }
        public System.Windows.Input.ICommand ExitCommand { get; set; }
        public System.Windows.Input.ICommand OpenSettingCommand { get; set; }
        public System.Windows.Input.ICommand OpenChangeRaceCommand { get; set; }
    }
}

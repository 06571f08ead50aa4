/*
 * Holds the bindable state of a game progress area: button and progress-bar status, download size,
 * speed and total, status and progress text, the visual state, and a list of play servers. Every
 * property stores through Set, which raises a change notification only when the value really
 * differs. The GameUpdater setter moves three event handlers from the old updater to the new one
 * and builds a progress presenter for it. The constructor gives the designer sample values, and at
 * runtime it registers messages instead.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.Command;
using CysaNo;
using ElneRex;
using ElneRex.Enums;
using ElneRex.Services;
using ElneRex.Views;
using AldeNo;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Backing field for CurrentButton; its old value is compared with the incoming one to
        /// decide whether a change is logged.
        /// </summary>
        private MainButtonStatus buttonStatus;
        private MainProgressStatus progressStatus;

        private string downloadSize;
        private string downloadSpeed;
        private string downloadTotalSize;
        private bool fileCheckEnabled;
        private ICommand _CancelFileCheckCommand;
        private ICommand _CancelInstallCommand;

        private ICommand _FileCheckCommand;
        private object extraState;
        private IGameUpdater updater;

        private ICommand _InstallGameCommand;
        private IList<CommonData> playServerList;
        private ICommand _ResumeInstallCommand;
        private ICommand _ResumeRecoverCommand;
        private ICommand _ResumeUpdateCommand;
        private GameGroup selectedGameGroup;
        private CommonData selectedServer;
        private bool hasCheckedFiles;
        private bool installPending;
        private bool recoverPending;
        private bool showProgressRing;
        private ICommand _StartGameCommand;
        private UpdaterStatus updaterStatus;
        private string statusText;
        private ICommand _StopGameCommand;
        private ICommand _StopInstallCommand;
        private ICommand _StopRecoverCommand;
        private ICommand _StopUpdateCommand;
        private UpdaterSubStatus updaterSubStatus;
        private ICommand _UpdateGameCommand;
        private string visualState;
        private MainGameButtonStatus buttonStatus2;
        private ICommand _CancelStandbyCommand;
        private string progressLabel;
        public static string ProgressFormat;
        private IGameProgressPresenter gameProgressPresenter;

        /// <summary>
        /// 진행현황
        /// </summary>
        public ProgressAreaViewModel()
        {
            // Any nonzero constant turns file checking on and zero turns it off; after this it
            // changes only through EnableFileCheck.
            fileCheckEnabled = ResourceReader.GetConstant(4164) != 0;
            // In the designer, sample button, progress-bar and server values are filled in; at
            // runtime none of them are set here.
            if (IsInDesignMode)
            {
                CurrentButton = (MainButtonStatus)ResourceReader.GetConstant(4168);
                CurrentProgressBar = (MainProgressStatus)ResourceReader.GetConstant(4172);
                this.PlayServers = new List<CommonData>
                {
                    new CommonData { Message = "신규 계정 서버", State = "new_account" },
                    new CommonData { Message = "기존 계정 서버", State = "old_acocunt" },
                };

                // The sample list always has two entries, so First() cannot fail here and the
                // designer shows a selected server.
                this.SelectedPlayServer = this.PlayServers.First();
            }
            else
            {
                RegisterMessages();
            }
        }

        public bool EnableFileCheck
        {
            get { return fileCheckEnabled; }
            set { this.Set(() => this.EnableFileCheck, ref fileCheckEnabled, value); }
        }

        public CommonData SelectedPlayServer
        {
            get { return selectedServer; }
            set { this.Set(() => this.SelectedPlayServer, ref selectedServer, value); }
        }

        public IList<CommonData> PlayServers
        {
            get { return playServerList; }
            set { this.Set(() => this.PlayServers, ref playServerList, value); }
        }

        /// <summary>
        /// 게임 업데이트 상태 exe버전 등
        /// </summary>
        public UpdaterStatus Status
        {
            get { return updaterStatus; }
            set { this.Set(() => this.Status, ref updaterStatus, value); }
        }

        /// <summary>
        /// 게임 업데이트 상태 파일체크
        /// </summary>
        public UpdaterSubStatus SubStatus
        {
            get { return updaterSubStatus; }
            set { this.Set(() => this.SubStatus, ref updaterSubStatus, value); }
        }

        public IGameUpdater GameUpdater
        {
            get { return updater; }
            set
            {
                // Handlers come off the outgoing updater before the field is replaced; without
                // this the old updater would keep calling into this view model, and reassigning
                // the same instance would attach every handler twice.
                if (updater != null)
                {
                    updater.StatusChanged -= Launcher_GameUpdateStatusChanged;
                    updater.CommonEvent -= Launcher_GameUpdateProgressChanged;
                    updater.ProgressChanged -= OnProgressChanged;
                }

                // Set notifies only when the reference changes, but the lines below run either
                // way, so assigning the same updater reattaches its handlers once and builds a
                // fresh presenter.
                this.Set(() => this.GameUpdater, ref updater, value);

                // A null updater leaves all three events detached and keeps the previous
                // gameProgressPresenter unchanged.
                if (updater == null) return;
                updater.StatusChanged += Launcher_GameUpdateStatusChanged;
                updater.CommonEvent += Launcher_GameUpdateProgressChanged;
                updater.ProgressChanged += OnProgressChanged;
                // The presenter is rebuilt only for a non-null updater, so it always belongs to
                // the latest non-null updater assigned.
                gameProgressPresenter = CreateProgressPresenter(updater);
            }
        }

        /// <summary>
        /// 진행 현황 표시 label 영역
        /// </summary>
        public string ProgressText
        {
            get { return progressLabel; }
            set { this.Set(() => this.ProgressText, ref progressLabel, value); }
        }

        public string ProgressAreaVisualState
        {
            get { return visualState; }
            set
            {
                Logger log = Logger.Instance;
                // The old value is read from visualState before Set overwrites it, which is why
                // logging comes first; every assignment is logged, even one equal to the current
                // state.
                log.Info(@"Set ProgressAreaVisualState:" + SelectedGameGroup?.Game?.GameName + @":" + visualState + @" -> " + value);

                this.Set(() => this.ProgressAreaVisualState, ref visualState, value);
            }
        }

        public MainButtonStatus CurrentButton
        {
            get { return buttonStatus; }
            set
            {
                // A line is logged only for a real change, matching Set, which also notifies only
                // on change.
                if (buttonStatus != value)
                {
                    // Unlike the visual-state log, this dereferences SelectedGameGroup and Game without
                    // null checks, so both must be set before the status changes.
                    Logger.Instance.Info(string.Format(@"Set CurrentButton {0}:{1} -> {2}", SelectedGameGroup.Game.GameName, buttonStatus, value));
                }

                this.Set(() => this.CurrentButton, ref buttonStatus, value);

                // Runs on every assignment, even an unchanged one, so WPF re-queries CanExecute on
                // its commands and bound buttons refresh their enabled state.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public MainProgressStatus CurrentProgressBar
        {
            get { return progressStatus; }
            set { this.Set(() => this.CurrentProgressBar, ref progressStatus, value); }
        }

        /// <summary>
        /// Download figures are kept as display-ready strings; any formatting happens before
        /// assignment, and these setters only store and notify.
        /// </summary>
        public string DownloadSize
        {
            get { return downloadSize; }
            set { this.Set(() => this.DownloadSize, ref downloadSize, value); }
        }

        public string DownloadSpeed
        {
            get { return downloadSpeed; }
            set { this.Set(() => this.DownloadSpeed, ref downloadSpeed, value); }
        }

        public string DownloadTotalSize
        {
            get { return downloadTotalSize; }
            set { this.Set(() => this.DownloadTotalSize, ref downloadTotalSize, value); }
        }

        /// <summary>
        /// StatusMessage is kept apart from ProgressText; both are plain strings, so a binding
        /// refreshes only when the new text differs from the stored text.
        /// </summary>
        public string StatusMessage
        {
            get { return statusText; }
            set { this.Set(() => this.StatusMessage, ref statusText, value); }
        }
    }
}

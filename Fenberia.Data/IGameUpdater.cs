using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Fenberia.Data.AppLanguages;

namespace Fenberia.Data
{
    /// <summary>
    /// Installs, updates and checks one game, reporting status and progress through events.
    /// </summary>
    public interface IGameUpdater : INotifyPropertyChanged
    {
        event EventHandler<UpdaterProgressArgs> ProgressChanged;
        event EventHandler<StatusChangedArgs> StatusChanged;
        event EventHandler<ErrorData> ErrorDataEvent;
        event EventHandler<CommonEventArgs> CommonEvent;
        event EventHandler<Game> GameInstallCompleted;
        event EventHandler<long> GameInstallerSizeChecked;

        UpdaterPropertyBag PropertyBag { get; set; }
        Game Game { get; set; }
        UpdaterStatus Status { get; }
        UpdaterSubStatus SubStatus { get; }
        UpdaterStatus PreStatus { get; }
        UpdaterSubStatus PreSubStatus { get; }
        float Progress { get; }
        float DownloadSpeed { get; }
        double FileSizeBeforeInstallation { get; set; }
        double CurrentDownloadSize { get; }
        double DownloadTotalSize { get; }
        string DownloadPath { get; set; }
        string InstallPath { get; set; }
        string InstallingPath { get; set; }
        AppLanguage AppLanguage { get; set; }
        string CurrentVersion { get; set; }
        bool IsDeleteFilesAfterInstallation { get; set; }
        IList<string> FullDownloadUrlList { get; set; }
        bool IsAutoUpdate { get; set; }
        bool IsInstallerRunning { get; }
        string ServiceNetwork { get; set; }
        string SelfUpdate { get; set; }
        int TotalLevel { get; }
        bool IsLevelUpdatePossibleGameStatus { get; }
        bool ShowProgressIndicator { get; }
        double ProgressIndicatorPosition { get; }
        bool CanStartGame { get; }
        bool NeedsLanguagePackageUpdate { get; }
        bool IsPreparingWork { get; }
        bool ShouldCreateShortcut { get; set; }
        string LauncherId { get; set; }
        string CurrentActivityId { get; }
        bool RunOnSite { get; set; }
        string PatchPath { get; set; }
        string InstanceId { get; set; }
        string LauncherGameId { get; set; }
        string AccountId { get; set; }
        string Memo { get; set; }

        bool CheckInstalled();
        Task<GameUpdateStatus> CheckUpdateAsync();
        void MoveNextSubStatus();
        void ResetStatus();
        void CheckGame();
        Task InstallGameAsync();
        Task UpdateGameAsync();
        Task CheckInstallerSize();
        Task PauseCurrentActionAsync();
        Task ResumeCurrentActionAsync();
        Task CancelCurrentActionAsync();
        Task FileCheckGameAsync();
        Task StandbyGameAsync();
        Task RunGameWorkAsync(UpdaterStatus todoStatus);
        bool NeedsLanguagePackageUpdateAsync();
        Task ReportStepAsync(UpdaterStatus status);
        void Retry();

        /// <summary>The kind of server (test or live) the game is installed from; set by the install dialog.</summary>
        string ServerType { get; set; }
    }
}

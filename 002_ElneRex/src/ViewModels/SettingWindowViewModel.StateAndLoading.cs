using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core;
using ElneRex.Helpers;
using ElneRex.Settings;
using Fenberia.Controls.ResourceCollections;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.Command;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Members the other pieces use and no piece declares: the load from AppSettings, the command
    /// wiring (apply and confirm save through LoadSetting, reset through ConfirmAndApplyDefaults),
    /// and the plain state the pieces read and write.
    /// </summary>
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        public enum eSettingTabType
        {
            COMMON_SETTING_TAB = 0,
            BROADCASTING_SETTING_TAB = 1,
        }

        /// <summary>
        /// A request the view may answer (an invalid device or hotkey); Raise tells its listeners.
        /// </summary>
        public sealed class SettingRequest
        {
            public event EventHandler Raised;

            public void Raise(EventArgs e)
            {
                Raised?.Invoke(this, e);
            }
        }

        private readonly LauncherService launcherService_ = LauncherService.Instance;
        private const string IgnoredLanguageName = "";
        private bool ctrlShiftKey;
        private bool needControlKeyInput;

        public ICommand RequestStreamerSettingCommand { get; set; }
        public ICommand SaveStreamerSettingCommand { get; set; }
        public ICommand LoadSettingsCommand { get; set; }
        public ICommand SaveSettingsCommand { get; set; }
        public ICommand RefreshSettingsCommand { get; set; }
        public ICommand OpenHelpLinkCommand { get; set; }
        public ICommand ValidateHotkeyCommand { get; set; }
        public ICommand CheckWebcamCommand { get; set; }
        public ICommand ResetSelectedGameCommand { get; set; }
        public ICommand ResetGameSettingCommand { get; set; }
        public ICommand ResetTargetGameCommand { get; set; }
        public ICommand ResetTargetLanguageCommand { get; set; }
        public ICommand CancelGameSettingCommand { get; set; }
        public ICommand CancelTargetCommand { get; set; }
        public ICommand ApplyStreamerSettingCommand { get; set; }

        public SettingRequest MicrophoneInvalidRequest { get; } = new SettingRequest();
        public SettingRequest WebcamInvalidRequest { get; } = new SettingRequest();
        public SettingRequest HotkeyInvalidRequest { get; } = new SettingRequest();

        public bool IsMicrophoneInvalid => UseMicrophone && SelectedMicrophone == null;
        public bool IsWebcamInvalid => UseWebcam && SelectedWebcam == null;
        public bool IsStreamerActive => NcStreamerRemoteManager.Instance.IsConnected;
        public bool IsStreamerEnabled => IsStreamerActive;
        public bool IsMicrophoneEnabled => UseMicrophone;
        public bool IsLanguageEnabled { get; set; }

        public LanguageResourceCollection MicrophoneStatusResource { get; set; }
        public CommonData SelectedMicrophoneStatus { get; set; }
        public LanguageResourceCollection WebcamStatusResource { get; set; }
        public CommonData SelectedWebcamStatus { get; set; }
        public LanguageResourceCollection LanguageResources { get; set; }

        public string SettingPublisherStopKey { get; set; }
        public string SettingPublisherStopKeyName { get; set; }
        public bool HasSameStopKey { get; set; }
        public string ControlKey { get; set; }
        public bool CanSaveOther { get; set; }

        public bool IsTargetEditing { get; set; }
        public string TargetText { get; set; }
        public string TargetName { get; set; }
        public bool IsGameSettingEditing { get; set; }
        public string GameSettingText { get; set; }
        public string GameSettingName { get; set; }
        public string ValidationMessage { get; set; }
        public string LanguageMessage { get; set; }
        public string MicrophoneMessage { get; set; }
        public string StatusMessage { get; set; }
        public string TitleInfo { get; set; }

        public bool IsLoading { get; set; }
        public bool IsModified { get; set; }
        public bool IsGameChanged { get; set; }
        public bool IsLanguageChanged { get; set; }
        public AppLanguage CurrentLanguage { get; set; }
        /// <summary>Each installed game's chosen language: Code the game's name, Value the language code.</summary>
        public IList<CommonData> GameLanguages { get; set; } = new List<CommonData>();
        public List<CommonData> Games { get; set; }
        public CommonData SelectedGame { get; set; }
        public CommonData CurrentGame { get; set; }
        public List<CommonData> Servers { get; set; }
        public CommonData SelectedServer { get; set; }
        public string DataFolderPath { get; set; }
        public string CacheFolderPath { get; set; }
        public bool IsPleaseDelete { get; set; }
        public bool IsInit { get; set; }

        /// <summary>
        /// Fills the window from AppSettings: each choice list, then the saved value of each
        /// setting (a saved code no choice has selects the first choice).
        /// </summary>
        private async Task LoadSettingsTask()
        {
            IsLoading = true;
            Version = launcherService_.GetLauncherInfomation()?.Version;
            SettingGeneralExits = Choices(("0", "SettingGeneralExitEnd"), ("1", "SettingGeneralExitTray"));
            SettingGeneralStartGames = Choices(("1", "SettingGeneralStartGameMini"), ("2", "SettingGeneralStartGameTray"), ("3", "SettingGeneralStartGameExit"));
            SettingGeneralEndGames = Choices(("0", "SettingGeneralEndGameCallLauncher"), ("3", "SettingGeneralEndGameExit"));
            SettingBroadcastingQualities = Choices(((int)NCDevice.Quality.VBR1080P_2500).ToString(), "SettingBroadcastingQualityHigh");
            SettingBroadcastingChromaKeyColors = Choices(("0", "Green"), ("1", "Blue"));
            SettingBroadcastingMicrophones = Choices(AppSettings.Microphone, "SettingBroadcastingBasicSystemDevice");
            SettingBroadcastingWebcams = Choices(AppSettings.Webcam, "SettingBroadcastingBasicSystemDevice");
            ApplyStreamerSettingCommand = new RelayCommand(RegisterSettingsListeners);
            ApplyCommand = new RelayCommand(LoadSetting);
            // OK saves and closes; when LoadSetting would stop at unapplied changes, the window stays open to show them.
            ConfirmCommand = new RelayCommand(() => { if (streamerSettingPending || !ApplyPendingChanges()) { LoadSetting(); ExecuteCancelCommand(); } });
            ResetNormalSettingsCommand = new RelayCommand(ConfirmAndApplyDefaults);
            ResetBroadcastingSettingsCommand = ResetNormalSettingsCommand;

            Languages = AppLanguage.Languages;
            SelectedLanguage = CurrentLanguage = AppSettings.Locale;
            IsSaveUserId = AppSettings.IsSaveUserId;
            IsRunAutoLauncher = AppSettings.AutoLauncherRun != 0;
            SelectedExit = Pick(SettingGeneralExits, AppSettings.TrayMode);
            SelectedStartGame = Pick(SettingGeneralStartGames, AppSettings.StateAfterGameStart);
            SelectedEndGame = Pick(SettingGeneralEndGames, AppSettings.StateAfterGameEnd);
            DownloadPath = AppSettings.DownloadPath;
            InstallPath = AppSettings.InstallPath;
            IsAutoUpdate = AppSettings.AutoUpdate != 0;
            IsStopUpdate = AppSettings.StopUpdate != 0;
            UseMicrophone = AppSettings.UseMicrophone != 0;
            SelectedMicrophone = SettingBroadcastingMicrophones.First();
            microphoneStatus = ChangeState.Completed;
            UseWebcam = AppSettings.UseWebcam != 0;
            SelectedWebcam = SettingBroadcastingWebcams.First();
            languageChangeState = ChangeState.Completed;
            WebcamWidgetRect = AppSettings.WebcamWidgetRect;
            UseChromaKey = AppSettings.UseChromaKey != 0;
            SelectedChromaKeyColor = Pick(SettingBroadcastingChromaKeyColors, AppSettings.ChromaKeyColor);
            ChromaKeySimilarity = AppSettings.ChromaKeySimilarity;
            SelectedQuality = Pick(SettingBroadcastingQualities, AppSettings.BroadcastingQuality);
            IsUseOverlayHotkey = AppSettings.UseOverlayHotkey != 0;
            BroadcastingStartHotkey = AppSettings.BroadcastingStartHotkey;
            BroadcastingCloseHotkey = AppSettings.BroadcastingCloseHotkey;
            UseLiveChatView = AppSettings.UseLiveChatView != 0;
            LiveChatWidgetRect = AppSettings.LiveChatWidgetRect;
            IsLoading = false;
            await LoadData();

            IList<GameGroup> groups = await GetGameGroupsCaller.Call(LauncherServiceLocatorReader.Invoke(), false, NullGameFilterHolder.Filter);
            InstalledGames = groups.SelectMany(g => g.Games).Where(g => !string.IsNullOrEmpty(g.InstallPath)).ToList();
            GameLanguages = InstalledGames
                .Select(g => new CommonData { Code = g.GameName, Value = AppSettings.LoadGameSetting(g.GameId)?.Language })
                .Where(c => c.Value != null).ToList();
            HasGameLanguage = GameLanguages.Count > 0;
        }

        /// <summary>
        /// Cancel, Escape and (after saving) OK close the window the way PopupHelper's dialogs
        /// close: PopupHelper shuts the window it opened when told CLOSED_POPUP_TOKEN.
        /// </summary>
        public override void ExecuteCancelCommand()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(CommonMessageToken.CLOSED_POPUP_TOKEN);
        }

        private static IList<CommonData> Choices(params (string code, string textName)[] items)
        {
            return items.Select(i => new CommonData { Code = i.code, Name = LocalizationManager.GetString(i.textName) ?? i.textName }).ToList();
        }

        private static IList<CommonData> Choices(string code, string textName)
        {
            return Choices((code ?? string.Empty, textName));
        }

        private static CommonData Pick(IList<CommonData> items, int savedCode)
        {
            return items.FirstOrDefault(i => i.Code == savedCode.ToString()) ?? items.First();
        }

        private void LoadSettingsAsync2()
        {
            Task loadTask = LoadSettingsTask();
        }

        private void LoadSettingsAsync()
        {
            LoadSettingsAsync2();
        }

        private void RefreshSettingsAsync()
        {
            LoadSettingsAsync2();
        }

        private void SaveSettingsAsync()
        {
            LoadSetting();
        }

        private void SaveSettingsAsync2()
        {
            LoadSetting();
        }

        private void ValidateHotkeyAsync()
        {
            HotkeyErrorMessage = BroadcastingStartHotkey == BroadcastingCloseHotkey ? (string)LocalizationManager.Strings.SettingBroadcastingShortcutKeyGuide : string.Empty;
        }

        private void CheckWebcamAsync()
        {
            ValidateWebcam();
        }

        private void SetStreamerEnabledAsync(bool isSucceeded)
        {
            streamerSettingPending = false;
            IsSettingsSaving = false;
        }

        private void SetCtrlKey(KeyEventArgs e, bool isDown)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                ctrlShiftKey = isDown;
            }
        }

        private void MahAppsDialog_Warning()
        {
            HotkeyErrorMessage = (string)LocalizationManager.Strings.SettingBroadcastingShortcutKeyGuide;
        }
    }
}

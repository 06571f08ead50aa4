/*
 * Holds the bindable state of a settings window: hotkey text, game running modes, language choice,
 * exit and start/end game choices, and the save-user-id, auto-run and stop-update flags. Most
 * properties keep a private field and write it through the base class's Set helper with a property
 * expression. Languages, ServiceRegion and LoginUserId work differently. The constructor either
 * fills sample values for the designer and stops there, or starts LoadSettingsTask without waiting
 * for it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Core;

using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Models;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        #region "Binding Source"
        /// <summary>
        /// Backing fields for the bindable settings. The properties below return these fields
        /// directly and pass them by ref to Set, so a field changes only when its property setter
        /// runs or the class writes it directly.
        /// </summary>
        private string broadcastingCloseHotkey;
        private string broadcastingStartHotkey;
        private int chromaKeySimilarity;
        private string downloadPath;
        private IList<CommonData> gameRunningModes;
        private bool hasGameLanguage;
        private string hotkeyErrorMessage;
        private IList<Game> installedGames;
        private string installPath;
        private bool isInitialized;
        private bool isAutoUpdate;
        private bool streamerSettingPending;
        private bool isEnableCloseHotkeyTextBox;
        private bool isEnableStartHotkeyTextBox;
        private bool isExternalAccount;
        private bool isInternetCafe;
        private bool isRunAutoLauncher;
        private bool isSaveUserId;
        private bool isSettingsSaving;
        private bool isStopUpdate;
        private bool isUseOverlayHotkey;
        private Rect liveChatWidgetRect;
        private ChangeState microphoneStatus;
        private string microphoneErrorMessage;
        private bool isMessageRegistered;
        private CommonData selectedChromaKeyColor;
        private CommonData selectedEndGame;
        private CommonData selectedExit;
        private AppLanguage selectedLanguage;
        private CommonData selectedMicrophone;
        private CommonData selectedQuality;
        private CommonData selectedStartGame;
        private int selectedTabIndex;
        private CommonData selectedWebcam;
        private IList<CommonData> chromaKeyColors;
        private IList<CommonData> settingBroadcastingMicrophones;
        private IList<CommonData> settingBroadcastingQualities;
        private IList<CommonData> settingBroadcastingWebcams;
        private IList<CommonData> settingGeneralEndGames;
        private IList<CommonData> settingGeneralExits;
        private IList<CommonData> settingGeneralStartGames;
        private string tempCloseHotkey;
        private string tempStartHotkey;
        private bool useChromaKey;
        private bool useLiveChatView;
        private bool useMicrophone;
        private bool useWebcam;
        private string version;
        private ChangeState languageChangeState;
        private string webcamErrorMessage;
        private Rect webcamWidgetRect;
        private IReadOnlyList<AppLanguage> languages;
        private ValidateResultHandler validateCompletedHandler;

        /// <summary>
        /// ApplyCommand has a private setter, so only this class can assign it. The other three
        /// commands can also be replaced from outside.
        /// </summary>
        public ICommand ApplyCommand { get; private set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand UpdateWebcamListCommand { get; set; }
        public ICommand UpdateMicrophoneListCommand { get; set; }

        public ServiceRegion ServiceRegion
        {
            // Computed on every read by passing the locator returned from
            // LauncherServiceLocatorReader.Invoke to ServiceRegionReader.Call. There is no backing
            // field and no setter, so this value is never cached or change-notified here.
            get { return ServiceRegionReader.Call(LauncherServiceLocatorReader.Invoke()); }
        }

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                // Passes the lambda naming the property together with the field by ref, so Set can
                // update the field and identify which property changed. The same pattern repeats
                // in every Set-based setter below.
                Set(() => Version, ref version, value);
            }
        }
        
        /// <summary>
        /// TempStartHotkey and TempCloseHotkey are string-valued bindings kept apart from the
        /// broadcastingStartHotkey and broadcastingCloseHotkey fields. In design mode they are
        /// filled from embedded strings.
        /// </summary>
        public string TempStartHotkey
        {
            get
            {
                return tempStartHotkey;
            }
            set
            {
                Set(() => TempStartHotkey, ref tempStartHotkey, value);
            }
        }

        public string TempCloseHotkey
        {
            get
            {
                return tempCloseHotkey;
            }
            set
            {
                Set(() => TempCloseHotkey, ref tempCloseHotkey, value);
            }
        }

        public IList<CommonData> GameRunningModes
        {
            get
            {
                return gameRunningModes;
            }
            set
            {
                Set(() => GameRunningModes, ref gameRunningModes, value);
            }
        }

        public IReadOnlyList<AppLanguage> Languages
        {
            get { return languages; }
            // Unlike its neighbours, this setter assigns the field directly instead of calling
            // Set. Replacing the list therefore goes through no change handling in Set.
            set { languages = value; }
        }

        public IList<CommonData> SettingGeneralExits
        {
            get
            {
                return settingGeneralExits;
            }
            set
            {
                Set(() => SettingGeneralExits, ref settingGeneralExits, value);
            }
        }

        public IList<CommonData> SettingGeneralStartGames
        {
            get
            {
                return settingGeneralStartGames;
            }
            set
            {
                Set(() => SettingGeneralStartGames, ref settingGeneralStartGames, value);
            }
        }

        public IList<CommonData> SettingGeneralEndGames
        {
            get
            {
                return settingGeneralEndGames;
            }
            set
            {
                Set(() => SettingGeneralEndGames, ref settingGeneralEndGames, value);
            }
        }

        public AppLanguage SelectedLanguage
        {
            get
            {
                return selectedLanguage;
            }
            set
            {
                Set(() => SelectedLanguage, ref selectedLanguage, value);
            }
        }

        public string LoginUserId
        {
            // Read from LoginResultHolder each time it is accessed. It falls back to an empty
            // string when LastLoginResult is null or its Email is null, so bindings never receive
            // null.
            get { return LoginResultHolder.LastLoginResult?.Email ?? ""; }
        }

        public bool IsSaveUserId
        {
            get
            {
                return isSaveUserId;
            }
            set
            {
                Set(() => IsSaveUserId, ref isSaveUserId, value);
            }
        }

        public CommonData SelectedExit
        {
            get
            {
                return selectedExit;
            }
            set
            {
                Set(() => SelectedExit, ref selectedExit, value);
            }
        }

        public CommonData SelectedStartGame
        {
            get
            {
                return selectedStartGame;
            }
            set
            {
                Set(() => SelectedStartGame, ref selectedStartGame, value);
            }
        }

        public CommonData SelectedEndGame
        {
            get
            {
                return selectedEndGame;
            }
            set
            {
                Set(() => SelectedEndGame, ref selectedEndGame, value);
            }
        }

        public bool IsRunAutoLauncher
        {
            get
            {
                return isRunAutoLauncher;
            }
            set
            {
                Set(() => IsRunAutoLauncher, ref isRunAutoLauncher, value);
            }
        }

        public bool IsStopUpdate
        {
            get
            {
                return isStopUpdate;
            }
            set
            {
                Set(() => IsStopUpdate, ref isStopUpdate, value);
            }
        }
        #endregion

        public SettingWindowViewModel()
        {
            // In design mode the properties are seeded from embedded strings and resource integers
            // so the designer has values to show. The real load is never started on this path.
            if (IsInDesignMode)
            {
                Version = EmbeddedStrings.ReadString(5972);
                TempStartHotkey = EmbeddedStrings.ReadString(14847);
                TempCloseHotkey = EmbeddedStrings.ReadString(14888);
                GameRunningModes = new List<CommonData>()
                {
                    new CommonData
                    {
                        // The first two entries use literal Idx values "1" and "2", while the
                        // third entry reads its Idx from an embedded string. Each entry's
                        // IsSelected and IsOriginalOnly come from ReadInt32 compared with zero, so
                        // any nonzero resource value becomes true.
                        Idx = "1",
                        Name = EmbeddedStrings.ReadString(14933),
                        IsSelected = ResourceReader.ReadInt32(4540) != 0,
                        IsOriginalOnly = ResourceReader.ReadInt32(4544) != 0,
                    },
                    new CommonData
                    {
                        Idx = "2",
                        Name = EmbeddedStrings.ReadString(14950),
                        IsSelected = ResourceReader.ReadInt32(4548) != 0,
                        IsOriginalOnly = ResourceReader.ReadInt32(4552) != 0,
                    },
                    new CommonData
                    {
                        Idx = EmbeddedStrings.ReadString(14211),
                        Name = EmbeddedStrings.ReadString(14957),
                        IsSelected = ResourceReader.ReadInt32(4556) != 0,
                        IsOriginalOnly = ResourceReader.ReadInt32(4560) != 0,
                    }
                };
                // Returning here keeps LoadSettingsTask from running in the designer, leaving only
                // the sample values set above.
                return;
            }

            // The returned task is held in a local that is never awaited. The constructor
            // therefore returns without waiting for LoadSettingsTask to complete, and only the
            // fields set before that point are certain to be in place when construction ends.
            Task loadTask = LoadSettingsTask();
        }
    }
}

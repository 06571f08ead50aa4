/*
 * Manages the settings window's lifecycle, device validation and hotkey capture. On load it
 * subscribes to string messages, starts loading the settings and then listens to its own property
 * changes. On unload it may ask the user whether to keep changed settings, then drops the message
 * subscription. The microphone and webcam checks run only on the common tab: an invalid device
 * raises an interaction request, and a valid one clears the error and resets its status to None,
 * rebuilding the one-item status collection the view binds to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using NP.Sdk;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Controls.ResourceCollections;
using System.Diagnostics;
using Core;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        #region Member
        /// <summary>
        /// Each setter goes through Set, so a change raises PropertyChanged for the bound view.
        /// </summary>
        public IList<CommonData> SettingBroadcastingChromaKeyColors
        {
            get { return chromaKeyColors; }
            set { Set(() => SettingBroadcastingChromaKeyColors, ref chromaKeyColors, value); }
        }

        public CommonData SelectedChromaKeyColor
        {
            get { return selectedChromaKeyColor; }
            set { Set(() => SelectedChromaKeyColor, ref selectedChromaKeyColor, value); }
        }

        public string HotkeyErrorMessage
        {
            get { return hotkeyErrorMessage; }
            set { Set(() => HotkeyErrorMessage, ref hotkeyErrorMessage, value); }
        }

        public string MicrophoneErrorMessage
        {
            get { return microphoneErrorMessage; }
            set { Set(() => MicrophoneErrorMessage, ref microphoneErrorMessage, value); }
        }

        public string WebcamErrorMessage
        {
            get { return webcamErrorMessage; }
            set { Set(() => WebcamErrorMessage, ref webcamErrorMessage, value); }
        }

        public int ChromaKeySimilarity
        {
            get { return chromaKeySimilarity; }
            set { Set(() => ChromaKeySimilarity, ref chromaKeySimilarity, value); }
        }

        public bool IsSettingsSaving
        {
            get { return isSettingsSaving; }
            set { Set(() => IsSettingsSaving, ref isSettingsSaving, value); }
        }

        public IList<Game> InstalledGames
        {
            get { return installedGames; }
            set { Set(() => InstalledGames, ref installedGames, value); }
        }

        public bool HasGameLanguage
        {
            get { return hasGameLanguage; }
            set { Set(() => HasGameLanguage, ref hasGameLanguage, value); }
        }

        /// <summary>
        /// Has no backing field: it reads LauncherService on every get, and this class never raises
        /// a change notification for it.
        /// </summary>
        public String SelectedPublishContinent
        {
            get { return LauncherService.SelectedPublishingContinent.LanguageID; }
        }
        #endregion Member

        #region Event
        /// <summary>
        /// Custom accessors keep the subscribers in validateCompletedHandler so
        /// RaiseValidateCompleted can call them directly.
        /// </summary>
        public event ValidateResultHandler ValidateCompleted
        {
            add { validateCompletedHandler += value; }
            remove { validateCompletedHandler -= value; }
        }
        #endregion Event

        #region Method
        /// <summary>
        /// With no subscribers the delegate is null, so the call is skipped.
        /// </summary>
        void RaiseValidateCompleted(bool d)
        {
            if (validateCompletedHandler == null)
                return;

            validateCompletedHandler(d);
        }

        /// <summary>
        /// The PropertyChanged handler is attached only after LoadSettingsAsync2 is called, so
        /// changes raised before that call returns do not reach
        /// SettingWindowViewModel_PropertyChanged.
        /// </summary>
        protected override void OnLoaded()
        {
            MessengerInstance.Register<string>(this, OnLanguageNameChanged);
            LoadSettingsAsync2();
            this.PropertyChanged += SettingWindowViewModel_PropertyChanged;
        }

        /// <summary>
        /// Removes only this instance's string-message registration.
        /// </summary>
        public override void Cleanup()
        {
            MessengerInstance.Unregister<string>(this);
        }

        /// <summary>
        /// The isMessageRegistered flag is cleared right after sending, so the keep-settings
        /// question is sent at most once until the flag is set again.
        /// </summary>
        protected override void OnUnloaded()
        {
            if (isMessageRegistered)
            {
                MessengerInstance.Send(DialogMsgID.ASK_USER_KEEP_SETTING_CHANGE);
                isMessageRegistered = false;
            }
            Cleanup();
        }

        /// <summary>
        /// A null or empty help URL does nothing; otherwise the URL is passed to Process.Start.
        /// </summary>
        void OpenHelpLink()
        {
            string helpUrl = LauncherService.LauncherSetting.HelpPageUrl;
            if (String.IsNullOrEmpty(helpUrl))
                return;

            Process.Start(helpUrl);
        }

        /// <summary>
        /// On any other tab this does nothing. An invalid microphone raises the request and
        /// returns, leaving the error message and status untouched. A Pending or Active status
        /// drops to None, and None stays as it is.
        /// </summary>
        void ValidateMicrophone()
        {
            if (SelectedTabIndex == (int)eSettingTabType.COMMON_SETTING_TAB)
            {
                if (IsMicrophoneInvalid)
                {
                    MicrophoneInvalidRequest.Raise(EventArgs.Empty);
                    return;
                }

                MicrophoneErrorMessage = string.Empty;
                if (microphoneStatus == ChangeState.Pending || microphoneStatus == ChangeState.Active)
                {
                    UpdateMicrophoneStatus(ChangeState.None);
                }
            }
        }

        /// <summary>
        /// Same flow as ValidateMicrophone, but the webcam status is tracked in
        /// languageChangeState.
        /// </summary>
        void ValidateWebcam()
        {
            if (SelectedTabIndex == (int)eSettingTabType.COMMON_SETTING_TAB)
            {
                if (IsWebcamInvalid)
                {
                    WebcamInvalidRequest.Raise(EventArgs.Empty);
                    return;
                }

                WebcamErrorMessage = string.Empty;
                if (languageChangeState == ChangeState.Pending || languageChangeState == ChangeState.Active)
                {
                    UpdateWebcamStatus(ChangeState.None);
                }
            }
        }

        /// <summary>
        /// Stores the state, then replaces the status collection with a new one-item instance.
        /// Because the collection always has that item, First cannot fail, and the selection points
        /// at the new entry.
        /// </summary>
        void UpdateMicrophoneStatus(ChangeState state)
        {
            microphoneStatus = state;
            MicrophoneStatusResource = new LanguageResourceCollection
            {
                new CommonData
                {
                    Key = EmbeddedStrings.ReadString(14423),
                    Value = GetStatusMessage(state)
                }
            };
            SelectedMicrophoneStatus = MicrophoneStatusResource.First();
        }

        void UpdateWebcamStatus(ChangeState state)
        {
            languageChangeState = state;
            WebcamStatusResource = new LanguageResourceCollection
            {
                new CommonData
                {
                    Key = EmbeddedStrings.ReadString(14423),
                    Value = GetStatusMessage(state)
                }
            };
            SelectedWebcamStatus = WebcamStatusResource.First();
        }

        /// <summary>
        /// Any state outside the three named cases gets the same text as None.
        /// </summary>
        string GetStatusMessage(ChangeState state)
        {
            string message = string.Empty;
            switch (state)
            {
                case ChangeState.None:
                    message = EmbeddedStrings.ReadString(14426);
                    break;
                case ChangeState.Pending:
                    message = EmbeddedStrings.ReadString(14451);
                    break;
                case ChangeState.Active:
                    message = EmbeddedStrings.ReadString(14504);
                    break;
                default:
                    message = EmbeddedStrings.ReadString(14426);
                    break;
            }
            return message;
        }

        #region Command in xml

        /// <summary>
        /// If GetKeyText yields null or empty, HotkeyInvalidRequest is raised and the current stop
        /// key is kept. Otherwise the key text is stored as both the key and its display name, and
        /// HasSameStopKey is cleared.
        /// </summary>
        private void OnHotkeyKeyDown(KeyEventArgs e)
        {
            string pressedKey = GetKeyText(e);
            if (String.IsNullOrEmpty(pressedKey))
            {
                HotkeyInvalidRequest.Raise(EventArgs.Empty);
                return;
            }

            SettingPublisherStopKey = pressedKey;
            SettingPublisherStopKeyName = SettingPublisherStopKey;
            HasSameStopKey = false;
        }

        #endregion Command in xml
        #endregion Method
    }
}

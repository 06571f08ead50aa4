/*
 * Copies the settings window's current choices into the launcher's stored settings, the auto-run
 * entry and the game updaters. It runs as one async void pass. Simple options are written first,
 * then the method awaits the game groups and updates per-game settings. Once the groups are
 * loaded, it writes the media and overlay options and reconnects the streamer completion handler.
 * The instance fields it reads are the window's bound selections, and none of them are changed
 * here.
 */
using Core;
using Fenberia.Data;
using Microsoft.CSharp.RuntimeBinder;
using ElneRex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Boolean options are stored as one of two integers read from ResourceReader, not as bool
        /// values.
        /// </summary>
        private async void LoadSetting()
        {
            // ApplyPendingChanges runs only when no streamer setting is pending, because of
            // short-circuit evaluation. If it then returns true, nothing below is written.
            if (!streamerSettingPending && ApplyPendingChanges())
            {
                return;
            }

            // The flag is written first and then read back from the setting, so the branch follows
            // the stored value rather than the field.
            IsSaveUserIdSettingWriter.Invoke(IsSaveUserIdFieldReader.Invoke(this));
            if (IsSaveUserIdSettingReader.Invoke())
            {
                LoginIdSettingWriter.Call(LauncherServiceLocatorReader.Invoke());
            }
            else
            {
                SavedUserIdsClearer.Invoke();
            }
            AutoLauncherRunWriter.Invoke(IsRunAutoLauncherFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17712) : ResourceReader.ReadInt32(17708));
            if (IsRunAutoLauncherFieldReader.Invoke(this))
            {
                string text;
                // When the service network matches the resource value, the auto-run text is just
                // the process path, or "" if that path is null. Otherwise the path and the network
                // value are formatted together using an embedded format string.
                if ((int)ServiceNetworkReader.Call(LauncherServiceLocatorReader.Invoke()) == ResourceReader.ReadInt32(17716))
                {
                    text = ProcessPathReader.Invoke() ?? "";
                }
                else
                {
                    text = StringFormatCaller.Invoke(EmbeddedStrings.ReadString(49903), ProcessPathReader.Invoke(), (object)ServiceNetworkReader.Call(LauncherServiceLocatorReader.Invoke()));
                }
                AutoRunRegistryWriter.Invoke(EmbeddedStrings.ReadString(49950), text);
            }
            else
            {
                // The same embedded name used for writing is passed here, so switching the option
                // off removes the entry that switching it on created.
                AutoRunRegistryDeleteCaller.Invoke(EmbeddedStrings.ReadString(49950));
            }
            // Language work runs only when the stored locale's two-letter code differs from the
            // selected one, so saving with an unchanged language skips it.
            if (LanguageCodeNotEqualsCaller.Invoke(TwoLetterLanguageNameReader.Call(LocaleSettingReader.Invoke()), TwoLetterLanguageNameReader.Call(SelectedLanguageFieldReader.Invoke(this))))
            {
                // The dynamic call site is built once and kept in a static field, so later saves
                // reuse the binder. The argument array's size and slot indices come from resource
                // values.
                if (StringCallSiteCache.SetStringSite == null)
                {
                    Type context = GetTypeFromHandleCaller.Invoke(SettingWindowTypeHandleReader.GetTypeHandle());
                    CSharpArgumentInfo[] argumentInfo = CSharpArgumentInfoArrayFactory.CreateArray(ResourceReader.ReadInt32(17724));
                    argumentInfo[ResourceReader.ReadInt32(17728)] = CSharpArgumentInfoFactory.Invoke((CSharpArgumentInfoFlags)ResourceReader.ReadInt32(17732), NullTextHolder.Text);
                    argumentInfo[ResourceReader.ReadInt32(17736)] = CSharpArgumentInfoFactory.Invoke((CSharpArgumentInfoFlags)ResourceReader.ReadInt32(17740), NullTextHolder.Text);
                    StringCallSiteCache.SetStringSite = StringActionSiteFactory.Invoke(InvokeMemberBinderFactory.Invoke((CSharpBinderFlags)ResourceReader.ReadInt32(17720), EmbeddedStrings.ReadString(8703), null, context, argumentInfo));
                }
                // The site's Target is called with the site itself first, then the text source and
                // the selected two-letter code. The member it invokes is named by an embedded
                // string.
                StringActionSiteCaller.Call(StringCallSiteCache.SetStringSite.Target, StringCallSiteCache.SetStringSite, LocalizedTextSourceReader.Invoke(), TwoLetterLanguageNameReader.Call(SelectedLanguageFieldReader.Invoke(this)));
                // The locale setting is written only after the text source has been updated.
                LocaleSettingWriter.Invoke(SelectedLanguageFieldReader.Invoke(this));
                // The message registration flag is set only for the BRILELIN service region. Other
                // regions leave it unchanged.
                if (ServiceRegionEqualsCaller.Invoke(ServiceRegionReader.Call(LauncherServiceLocatorReader.Invoke()), ServiceRegions.BRILELIN))
                {
                    isMessageRegistered = ResourceReader.ReadInt32(17744) != 0;
                }
            }
            // The comparison has to happen before the new tray mode is written below; otherwise
            // the two values would always match and NotAskAnymore would never be reset.
            if (TrayModeSettingReader.Invoke() != IntParseCaller.Invoke(CommonDataCodeReader.Call(SelectedExitFieldReader.Invoke(this))))
            {
                NotAskAnymoreSettingWriter.Invoke(ResourceReader.ReadInt32(17748));
            }
            TrayModeSettingWriter.Invoke(IntParseCaller.Invoke(CommonDataCodeReader.Call(SelectedExitFieldReader.Invoke(this))));
            StateAfterGameStartSettingWriter.Invoke(IntParseCaller.Invoke(CommonDataCodeReader.Call(SelectedStartGameFieldReader.Invoke(this))));
            StateAfterGameEndSettingWriter.Invoke(IntParseCaller.Invoke(CommonDataCodeReader.Call(SelectedEndGameFieldReader.Invoke(this))));
            DownloadPathSettingWriter.Invoke(DownloadPathFieldReader.Invoke(this));
            InstallPathSettingWriter.Invoke(InstallPathFieldReader.Invoke(this));
            AutoUpdateSettingWriter.Invoke(IsAutoUpdateFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17756) : ResourceReader.ReadInt32(17752));
            StopUpdateSettingWriter.Invoke(IsStopUpdateFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17764) : ResourceReader.ReadInt32(17760));

            // Every setting above is written before this await. Everything below runs only once
            // the game groups have been returned.
            IList<GameGroup> groups = await GetGameGroupsCaller.Call(LauncherServiceLocatorReader.Invoke(), ResourceReader.ReadInt32(17768) != 0, NullGameFilterHolder.Filter);

            // Installed games are group-joined to the language selections, with display name and
            // common-data code as the keys. The matches are flattened, turned into labels and game
            // settings, and stored as one list.
            GameSettingsWriter.Invoke(InstalledGamesFieldReader.Invoke(this)
                .GroupJoin(GameLanguagesFieldReader.Invoke(this), SettingSaveQuerySteps.Instance.GetGameDisplayName, SettingSaveQuerySteps.Instance.GetCommonDataCode, SettingSaveQuerySteps.Instance.CreateGameCommonDataPair)
                .SelectMany(SettingSaveQuerySteps.Instance.SelectCommonData, SettingSaveQuerySteps.Instance.CreateCommonDataSelection)
                .Select(SettingSaveQuerySteps.Instance.CreateCommonDataLabel)
                .Select(SettingSaveQuerySteps.Instance.CreateGameSetting)
                .ToList());
            UseMicrophoneSettingWriter.Invoke(UseMicrophoneFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17784) : ResourceReader.ReadInt32(17780));
            // The microphone code is kept only when microphoneStatus equals the resource value;
            // otherwise an empty string is stored.
            MicrophoneSettingWriter.Invoke((int)microphoneStatus == ResourceReader.ReadInt32(17788) ? MicrophoneCodeReader.Call(SelectedMicrophoneFieldReader.Invoke(this)) : string.Empty);
            UseWebcamSettingWriter.Invoke(UseWebcamFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17796) : ResourceReader.ReadInt32(17792));
            // The webcam code is stored only when languageChangeState equals the resource value;
            // otherwise an empty string is stored.
            WebcamSettingWriter.Invoke((int)languageChangeState == ResourceReader.ReadInt32(17800) ? CommonDataCodeReader.Call(SelectedWebcamFieldReader.Invoke(this)) : string.Empty);
            WebcamWidgetRectSettingWriter.Invoke(WebcamWidgetRectFieldReader.Invoke(this));
            UseChromaKeySettingWriter.Invoke(UseChromaKeyFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17808) : ResourceReader.ReadInt32(17804));
            // The chroma key colour is stored through its numeric code reader, while the other
            // selections here parse their string code with IntParseCaller.
            ChromaKeyColorSettingWriter.Invoke(CommonDataNumericCodeReader.Call(SelectedChromaKeyColorFieldReader.Invoke(this)));
            ChromaKeySimilaritySettingWriter.Invoke(ChromaKeySimilarityFieldReader.Invoke(this));
            BroadcastingQualitySettingWriter.Invoke(IntParseCaller.Invoke(CommonDataCodeReader.Call(SelectedQualityFieldReader.Invoke(this))));
            UseOverlayHotkeySettingWriter.Invoke(IsUseOverlayHotkeyFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17816) : ResourceReader.ReadInt32(17812));
            BroadcastingStartHotkeySettingWriter.Invoke(BroadcastingStartHotkeyFieldReader.Invoke(this));
            BroadcastingCloseHotkeySettingWriter.Invoke(BroadcastingCloseHotkeyFieldReader.Invoke(this));
            UseLiveChatViewSettingWriter.Invoke(UseLiveChatViewFieldReader.Invoke(this) ? ResourceReader.ReadInt32(17824) : ResourceReader.ReadInt32(17820));
            LiveChatWidgetRectSettingWriter.Invoke(LiveChatWidgetRectFieldReader.Invoke(this));

            // Every game in every loaded group receives the same value from IsAutoUpdateFieldReader that also
            // drives the choice on line 77.
            foreach (Game game in groups.SelectMany(SettingSaveQuerySteps.Instance.SelectGroupGames))
            {
                GameUpdaterAutoUpdateWriter.Call(GameUpdaterReader.Call(game), IsAutoUpdateFieldReader.Invoke(this));
            }

            // Streamer handling is skipped in internet-cafe mode and whenever the streamer manager
            // reports no connection.
            if (NotInternetCafeReader.Invoke() && StreamerConnectedReader.Call(StreamerRemoteManagerReader.Invoke()))
            {
                NcStreamerRemoteManager manager = StreamerRemoteManagerReader.Invoke();
                // Removing the handler before adding it keeps exactly one SetStreamerEnabledAsync
                // subscription, however many times settings are saved.
                manager.StreamerSettingRequestCompleted = BoolActionCaster.Cast(DelegateRemoveCaller.Invoke(manager.StreamerSettingRequestCompleted, new Action<bool>(SetStreamerEnabledAsync)));
                NcStreamerRemoteManager streamerManager = StreamerRemoteManagerReader.Invoke();
                streamerManager.StreamerSettingRequestCompleted = BoolActionCaster.Cast(DelegateCombineCaller.Invoke(streamerManager.StreamerSettingRequestCompleted, new Action<bool>(SetStreamerEnabledAsync)));
                // The saving flag is set before RegisterSettingsListeners runs.
                IsSettingsSavingFieldWriter.Invoke(this, ResourceReader.ReadInt32(17832) != 0);
                RegisterSettingsListeners();
            }
        }
    }
}

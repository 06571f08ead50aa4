using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Models;
using ElneRex.Settings;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of the setting window: its fields, the AppSettings values they are saved to, and
    /// the auto-run registry value.
    /// </summary>
    internal sealed class SettingWindowTypeHandleReader
    {
        internal static RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(SettingWindowViewModel).TypeHandle;
        }
    }

    internal sealed class TwoLetterLanguageNameReader
    {
        internal static string Call(AppLanguage language)
        {
            return language?.TwoLetterISOLanguageName;
        }
    }

    // AppSettings values.
    internal sealed class LocaleSettingReader { internal static AppLanguage Invoke() { return AppSettings.Locale; } }
    internal sealed class LocaleSettingWriter { internal static void Invoke(AppLanguage value) { AppSettings.Locale = value; } }
    internal sealed class IsSaveUserIdSettingReader { internal static bool Invoke() { return AppSettings.IsSaveUserId; } }
    internal sealed class IsSaveUserIdSettingWriter { internal static void Invoke(bool value) { AppSettings.IsSaveUserId = value; } }
    internal sealed class SavedUserIdsClearer { internal static void Invoke() { AppSettings.SavedUserIds = null; } }
    internal sealed class TrayModeSettingReader { internal static int Invoke() { return AppSettings.TrayMode; } }
    internal sealed class TrayModeSettingWriter { internal static void Invoke(int value) { AppSettings.TrayMode = value; } }
    internal sealed class NotAskAnymoreSettingReader { internal static int Invoke() { return AppSettings.NotAskAnymore; } }
    internal sealed class NotAskAnymoreSettingWriter { internal static void Invoke(int value) { AppSettings.NotAskAnymore = value; } }
    internal sealed class StateAfterGameStartSettingWriter { internal static void Invoke(int value) { AppSettings.StateAfterGameStart = value; } }
    internal sealed class StateAfterGameEndSettingWriter { internal static void Invoke(int value) { AppSettings.StateAfterGameEnd = value; } }
    internal sealed class DownloadPathSettingWriter { internal static void Invoke(string value) { AppSettings.DownloadPath = value; } }
    internal sealed class InstallPathSettingWriter { internal static void Invoke(string value) { AppSettings.InstallPath = value; } }
    internal sealed class AutoUpdateSettingWriter { internal static void Invoke(int value) { AppSettings.AutoUpdate = value; } }
    internal sealed class StopUpdateSettingWriter { internal static void Invoke(int value) { AppSettings.StopUpdate = value; } }
    internal sealed class GameSettingsWriter { internal static void Invoke(IList<GameSetting> value) { AppSettings.GameSettings = value; } }
    internal sealed class UseMicrophoneSettingWriter { internal static void Invoke(int value) { AppSettings.UseMicrophone = value; } }
    internal sealed class MicrophoneSettingWriter { internal static void Invoke(string value) { AppSettings.Microphone = value; } }
    internal sealed class UseWebcamSettingWriter { internal static void Invoke(int value) { AppSettings.UseWebcam = value; } }
    internal sealed class WebcamSettingWriter { internal static void Invoke(string value) { AppSettings.Webcam = value; } }
    internal sealed class WebcamWidgetRectSettingWriter { internal static void Invoke(Rect value) { AppSettings.WebcamWidgetRect = value; } }
    internal sealed class UseChromaKeySettingWriter { internal static void Invoke(int value) { AppSettings.UseChromaKey = value; } }
    internal sealed class ChromaKeyColorSettingWriter { internal static void Invoke(int value) { AppSettings.ChromaKeyColor = value; } }
    internal sealed class ChromaKeySimilaritySettingWriter { internal static void Invoke(int value) { AppSettings.ChromaKeySimilarity = value; } }
    internal sealed class BroadcastingQualitySettingWriter { internal static void Invoke(int value) { AppSettings.BroadcastingQuality = value; } }
    internal sealed class UseOverlayHotkeySettingWriter { internal static void Invoke(int value) { AppSettings.UseOverlayHotkey = value; } }
    internal sealed class BroadcastingStartHotkeySettingWriter { internal static void Invoke(string value) { AppSettings.BroadcastingStartHotkey = value; } }
    internal sealed class BroadcastingCloseHotkeySettingWriter { internal static void Invoke(string value) { AppSettings.BroadcastingCloseHotkey = value; } }
    internal sealed class UseLiveChatViewSettingWriter { internal static void Invoke(int value) { AppSettings.UseLiveChatView = value; } }
    internal sealed class LiveChatWidgetRectSettingWriter { internal static void Invoke(Rect value) { AppSettings.LiveChatWidgetRect = value; } }

    // Setting window fields read.
    internal sealed class IsSaveUserIdFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsSaveUserId; } }
    internal sealed class IsRunAutoLauncherFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsRunAutoLauncher; } }
    internal sealed class SelectedLanguageFieldReader { internal static AppLanguage Invoke(SettingWindowViewModel vm) { return vm.SelectedLanguage; } }
    internal sealed class SelectedExitFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedExit; } }
    internal sealed class SelectedStartGameFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedStartGame; } }
    internal sealed class SelectedEndGameFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedEndGame; } }
    internal sealed class DownloadPathFieldReader { internal static string Invoke(SettingWindowViewModel vm) { return vm.DownloadPath; } }
    internal sealed class InstallPathFieldReader { internal static string Invoke(SettingWindowViewModel vm) { return vm.InstallPath; } }
    internal sealed class IsAutoUpdateFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsAutoUpdate; } }
    internal sealed class IsStopUpdateFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsStopUpdate; } }
    internal sealed class InstalledGamesFieldReader { internal static IList<Game> Invoke(SettingWindowViewModel vm) { return vm.InstalledGames; } }
    internal sealed class UseMicrophoneFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseMicrophone; } }
    internal sealed class SelectedMicrophoneFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedMicrophone; } }
    internal sealed class UseWebcamFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseWebcam; } }
    internal sealed class SelectedWebcamFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedWebcam; } }
    internal sealed class WebcamWidgetRectFieldReader { internal static Rect Invoke(SettingWindowViewModel vm) { return vm.WebcamWidgetRect; } }
    internal sealed class UseChromaKeyFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseChromaKey; } }
    internal sealed class SelectedChromaKeyColorFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedChromaKeyColor; } }
    internal sealed class ChromaKeySimilarityFieldReader { internal static int Invoke(SettingWindowViewModel vm) { return vm.ChromaKeySimilarity; } }
    internal sealed class SelectedQualityFieldReader { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedQuality; } }
    internal sealed class IsUseOverlayHotkeyFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsUseOverlayHotkey; } }
    internal sealed class BroadcastingStartHotkeyFieldReader { internal static string Invoke(SettingWindowViewModel vm) { return vm.BroadcastingStartHotkey; } }
    internal sealed class BroadcastingCloseHotkeyFieldReader { internal static string Invoke(SettingWindowViewModel vm) { return vm.BroadcastingCloseHotkey; } }
    internal sealed class UseLiveChatViewFieldReader { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseLiveChatView; } }
    internal sealed class LiveChatWidgetRectFieldReader { internal static Rect Invoke(SettingWindowViewModel vm) { return vm.LiveChatWidgetRect; } }
    internal sealed class ExitOptionsFieldReader { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralExits; } }
    internal sealed class StartGameOptionsFieldReader { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralStartGames; } }
    internal sealed class EndGameOptionsFieldReader { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralEndGames; } }
    internal sealed class QualityOptionsFieldReader { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingBroadcastingQualities; } }

    // Setting window fields reset to their defaults.
    internal sealed class IsAutoUpdateFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsAutoUpdate = value; } }
    internal sealed class SelectedExitFieldWriter { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedExit = value; } }
    internal sealed class IsRunAutoLauncherFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsRunAutoLauncher = value; } }
    internal sealed class SelectedStartGameFieldWriter { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedStartGame = value; } }
    internal sealed class WebcamWidgetRectFieldWriter { internal static void Invoke(SettingWindowViewModel vm, Rect value) { vm.WebcamWidgetRect = value; } }
    internal sealed class UseWebcamFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.UseWebcam = value; } }
    internal sealed class SelectedEndGameFieldWriter { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedEndGame = value; } }
    internal sealed class ChromaKeySimilarityFieldWriter { internal static void Invoke(SettingWindowViewModel vm, int value) { vm.ChromaKeySimilarity = value; } }
    internal sealed class SelectedQualityFieldWriter { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedQuality = value; } }
    internal sealed class UseChromaKeyFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.UseChromaKey = value; } }
    internal sealed class BroadcastingStartHotkeyFieldWriter { internal static void Invoke(SettingWindowViewModel vm, string value) { vm.BroadcastingStartHotkey = value; } }
    internal sealed class BroadcastingCloseHotkeyFieldWriter { internal static void Invoke(SettingWindowViewModel vm, string value) { vm.BroadcastingCloseHotkey = value; } }
    internal sealed class IsUseOverlayHotkeyFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsUseOverlayHotkey = value; } }
    internal sealed class LiveChatWidgetRectFieldWriter { internal static void Invoke(SettingWindowViewModel vm, Rect value) { vm.LiveChatWidgetRect = value; } }
    internal sealed class IsSettingsSavingFieldWriter { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsSettingsSaving = value; } }
}

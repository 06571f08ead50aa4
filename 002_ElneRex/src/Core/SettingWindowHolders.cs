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
    internal sealed class CurrentMethodProvider
    {
        internal static RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(SettingWindowViewModel).TypeHandle;
        }
    }

    internal sealed class SingletonHolder0173
    {
        internal static string Call(AppLanguage language)
        {
            return language?.TwoLetterISOLanguageName;
        }
    }

    // AppSettings values.
    internal sealed class Holder132 { internal static AppLanguage Invoke() { return AppSettings.Locale; } }
    internal sealed class InstanceHolder1213 { internal static void Invoke(AppLanguage value) { AppSettings.Locale = value; } }
    internal sealed class InstanceHolder1374 { internal static bool Invoke() { return AppSettings.IsSaveUserId; } }
    internal sealed class InstanceHolder0710 { internal static void Invoke(bool value) { AppSettings.IsSaveUserId = value; } }
    internal sealed class InstanceHolder007 { internal static void Invoke() { AppSettings.SavedUserIds = null; } }
    internal sealed class InstanceHolder1215 { internal static int Invoke() { return AppSettings.TrayMode; } }
    internal sealed class Holder1082 { internal static void Invoke(int value) { AppSettings.TrayMode = value; } }
    internal sealed class EagerGarden { internal static int Invoke() { return AppSettings.NotAskAnymore; } }
    internal sealed class InstanceHolder0973 { internal static void Invoke(int value) { AppSettings.NotAskAnymore = value; } }
    internal sealed class SingletonHolder0302 { internal static void Invoke(int value) { AppSettings.StateAfterGameStart = value; } }
    internal sealed class Holder23 { internal static void Invoke(int value) { AppSettings.StateAfterGameEnd = value; } }
    internal sealed class IvoryEngine { internal static void Invoke(string value) { AppSettings.DownloadPath = value; } }
    internal sealed class InstanceHolder842 { internal static void Invoke(string value) { AppSettings.InstallPath = value; } }
    internal sealed class Holder040 { internal static void Invoke(int value) { AppSettings.AutoUpdate = value; } }
    internal sealed class Holder772 { internal static void Invoke(int value) { AppSettings.StopUpdate = value; } }
    internal sealed class InstanceHolder752 { internal static void Invoke(IList<GameSetting> value) { AppSettings.GameSettings = value; } }
    internal sealed class BriskLadder { internal static void Invoke(int value) { AppSettings.UseMicrophone = value; } }
    internal sealed class InstanceHolder1366 { internal static void Invoke(string value) { AppSettings.Microphone = value; } }
    internal sealed class SingletonHolder0903 { internal static void Invoke(int value) { AppSettings.UseWebcam = value; } }
    internal sealed class Compiler2 { internal static void Invoke(string value) { AppSettings.Webcam = value; } }
    internal sealed class InstanceHolder0833 { internal static void Invoke(Rect value) { AppSettings.WebcamWidgetRect = value; } }
    internal sealed class InstanceHolder1114 { internal static void Invoke(int value) { AppSettings.UseChromaKey = value; } }
    internal sealed class Holder106 { internal static void Invoke(int value) { AppSettings.ChromaKeyColor = value; } }
    internal sealed class InstanceHolder1 { internal static void Invoke(int value) { AppSettings.ChromaKeySimilarity = value; } }
    internal sealed class DefaultHolder029 { internal static void Invoke(int value) { AppSettings.BroadcastingQuality = value; } }
    internal sealed class SingletonHolder38 { internal static void Invoke(int value) { AppSettings.UseOverlayHotkey = value; } }
    internal sealed class Sparker { internal static void Invoke(string value) { AppSettings.BroadcastingStartHotkey = value; } }
    internal sealed class StaticHolder116 { internal static void Invoke(string value) { AppSettings.BroadcastingCloseHotkey = value; } }
    internal sealed class SingletonHolder002 { internal static void Invoke(int value) { AppSettings.UseLiveChatView = value; } }
    internal sealed class SingletonHolder130 { internal static void Invoke(Rect value) { AppSettings.LiveChatWidgetRect = value; } }

    // Setting window fields read.
    internal sealed class StaticHolder1382 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsSaveUserId; } }
    internal sealed class SingletonHolder1322 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsRunAutoLauncher; } }
    internal sealed class InstanceHolder1224 { internal static AppLanguage Invoke(SettingWindowViewModel vm) { return vm.SelectedLanguage; } }
    internal sealed class InstanceHolder1103 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedExit; } }
    internal sealed class InstanceHolder0892 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedStartGame; } }
    internal sealed class InstanceHolder413 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedEndGame; } }
    internal sealed class SingletonHolder1123 { internal static string Invoke(SettingWindowViewModel vm) { return vm.DownloadPath; } }
    internal sealed class SingletonHolder0654 { internal static string Invoke(SettingWindowViewModel vm) { return vm.InstallPath; } }
    internal sealed class Holder442 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsAutoUpdate; } }
    internal sealed class Holder492 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsStopUpdate; } }
    internal sealed class Holder051 { internal static IList<Game> Invoke(SettingWindowViewModel vm) { return vm.InstalledGames; } }
    internal sealed class InstanceHolder1023 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseMicrophone; } }
    internal sealed class SingletonHolder0792 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedMicrophone; } }
    internal sealed class InstanceHolder0843 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseWebcam; } }
    internal sealed class GentleEmber { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedWebcam; } }
    internal sealed class Wiper { internal static Rect Invoke(SettingWindowViewModel vm) { return vm.WebcamWidgetRect; } }
    internal sealed class SingletonHolder1362 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseChromaKey; } }
    internal sealed class InstanceHolder0552 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedChromaKeyColor; } }
    internal sealed class SingletonHolder0163 { internal static int Invoke(SettingWindowViewModel vm) { return vm.ChromaKeySimilarity; } }
    internal sealed class InstanceHolder026 { internal static CommonData Invoke(SettingWindowViewModel vm) { return vm.SelectedQuality; } }
    internal sealed class DefaultHolder046 { internal static bool Invoke(SettingWindowViewModel vm) { return vm.IsUseOverlayHotkey; } }
    internal sealed class Holder29 { internal static string Invoke(SettingWindowViewModel vm) { return vm.BroadcastingStartHotkey; } }
    internal sealed class Holder130 { internal static string Invoke(SettingWindowViewModel vm) { return vm.BroadcastingCloseHotkey; } }
    internal sealed class GentleGlyph { internal static bool Invoke(SettingWindowViewModel vm) { return vm.UseLiveChatView; } }
    internal sealed class InstanceHolder1343 { internal static Rect Invoke(SettingWindowViewModel vm) { return vm.LiveChatWidgetRect; } }
    internal sealed class InstanceHolder13610 { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralExits; } }
    internal sealed class InstanceHolder0404 { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralStartGames; } }
    internal sealed class SingletonHolder024 { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingGeneralEndGames; } }
    internal sealed class DefaultHolder016 { internal static IList<CommonData> Invoke(SettingWindowViewModel vm) { return vm.SettingBroadcastingQualities; } }

    // Setting window fields reset to their defaults.
    internal sealed class InstanceHolder16 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsAutoUpdate = value; } }
    internal sealed class SingletonHolder052 { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedExit = value; } }
    internal sealed class InstanceHolder0453 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsRunAutoLauncher = value; } }
    internal sealed class InstanceHolder0945 { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedStartGame = value; } }
    internal sealed class SingletonHolder086 { internal static void Invoke(SettingWindowViewModel vm, Rect value) { vm.WebcamWidgetRect = value; } }
    internal sealed class InstanceHolder1013 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.UseWebcam = value; } }
    internal sealed class Fetcher { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedEndGame = value; } }
    internal sealed class InstanceHolder0483 { internal static void Invoke(SettingWindowViewModel vm, int value) { vm.ChromaKeySimilarity = value; } }
    internal sealed class InstanceHolder1189 { internal static void Invoke(SettingWindowViewModel vm, CommonData value) { vm.SelectedQuality = value; } }
    internal sealed class SingletonHolder107 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.UseChromaKey = value; } }
    internal sealed class Holder71 { internal static void Invoke(SettingWindowViewModel vm, string value) { vm.BroadcastingStartHotkey = value; } }
    internal sealed class Holder1312 { internal static void Invoke(SettingWindowViewModel vm, string value) { vm.BroadcastingCloseHotkey = value; } }
    internal sealed class SingletonHolder0442 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsUseOverlayHotkey = value; } }
    internal sealed class Merger { internal static void Invoke(SettingWindowViewModel vm, Rect value) { vm.LiveChatWidgetRect = value; } }
    internal sealed class InstanceHolder1006 { internal static void Invoke(SettingWindowViewModel vm, bool value) { vm.IsSettingsSaving = value; } }
}

/*
 * Reads and writes this machine's settings from two stores: the appSettings section of the
 * executable's configuration file, and an INI file under the download folder that holds the
 * overlay, hotkey and live-chat values. Most getters parse the stored text and return it. When a
 * key is missing or cannot be parsed, the getter writes a default back and returns that, so merely
 * reading a setting can rewrite a file. Setters turn the value into text (plain, JSON or ciphered
 * JSON) and save it at once through SetAppSettingAndSave or IniHelper. List settings are changed
 * by reading the whole list, editing it in memory and assigning it back, which serializes the full
 * list again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Controls;
using Fenberia.Controls.Helpers;
using Fenberia.Data.Models.Login;
using NCDevice;
using AldeNo;
using Newtonsoft.Json;
using WindowState = System.Windows.WindowState;

using Fenberia.Data.AppLanguages;

namespace ElneRex.Settings
{
    using static String;

    /// <summary>
    /// ElneRex2.exe.config 파일을 기반으로 이 컴퓨터에서만 적용되는 설정입니다.
    /// </summary>
    public static class AppSettings
    {
        #region Default Settings

        /// <summary>
        /// The webcam widget defaults to the bottom-right corner of the screen. For example, with
        /// ScreenWidth 1920 and ScreenHeight 1080 the rect is X 1600, Y 840, 320 by 240. Being
        /// static readonly, it is computed once when the class is first used, so a later change of
        /// screen size is not reflected.
        /// </summary>
        public static readonly Size DefaultWebcamSize = new Size(320, 240);
        public static readonly Rect DefaultWebcamWidgetRect = new Rect(WindowHelper.ScreenWidth - DefaultWebcamSize.Width, WindowHelper.ScreenHeight - DefaultWebcamSize.Height, DefaultWebcamSize.Width, DefaultWebcamSize.Height);

        public static readonly Size DefaultLiveChatViewSize = new Size(320, 240);

        /// <summary>
        /// The live-chat default sits directly above the default webcam area. With a 1920 by 1080
        /// screen this gives X 1600 and Y 1080 - 240 - 240 = 600.
        /// </summary>
        public static readonly Rect DefaultLiveChatWidgetRect = new Rect(
            WindowHelper.ScreenWidth - DefaultLiveChatViewSize.Width, 
            WindowHelper.ScreenHeight - DefaultWebcamSize.Height - DefaultLiveChatViewSize.Height,
            DefaultLiveChatViewSize.Width, DefaultLiveChatViewSize.Height);

        /// <summary>
        /// Used only when the INI file has no non-blank value for the start hotkey;
        /// BroadcastingCloseHotkey falls back to DefaultCloseHotkey in the same way.
        /// </summary>
        public static string DefaultStartHotkey = @"F10";

        public static string DefaultCloseHotkey = @"F9";

        /// <summary>
        /// 0 : Not Use
        /// 1 : Use
        /// </summary>
        public static int DefaultUseMicrophone = 0;

        /// <summary>
        /// 0 : Not Use
        /// 1 : Use
        /// </summary>
        public static int DefaultUseWebcam = 0;

        /// <summary>
        /// 0 : Not Use
        /// 1 : Use
        /// </summary>
        public static int DefaultUseChromaKey = 0;

        /// <summary>
        /// 0 : Not Use
        /// 1 : Use
        /// </summary>
        public static int DefaultUseOverlayHotkey = 0;

        /// <summary>
        /// 0 : Not Use
        /// 1 : Use
        /// </summary>
        public static int DefaultUseLiveChatView = 0;

        /// <summary>
        /// Written and returned by AutoLauncherRun when the stored value is missing or not an
        /// integer.
        /// </summary>
        public static int DefaultAutoLauncherRun = 0;

        /// <summary>
        /// Serves both as the fallback and as the lower bound of the range ChromaKeySimilarity
        /// accepts (15 to 255).
        /// </summary>
        public static int DefaultChromaKeySimilarity = 15;

        #endregion

        #region Server Setting

        /// <summary>
        /// The server values are read-only here and are read from configuration on every access;
        /// the indexer yields null for a missing key.
        /// </summary>
        public static string AppId => ConfigurationManager.AppSettings["AppId"];

        public static string AppSecret => ConfigurationManager.AppSettings["AppSecret"];

        public static string WebGateHost => ConfigurationManager.AppSettings["WebGateHost"];

        /// <summary>
        /// Convert.ToInt32 turns a missing (null) value into 0, but non-numeric text throws
        /// FormatException; ApiGatePort behaves the same.
        /// </summary>
        public static int WebGatePort => Convert.ToInt32(ConfigurationManager.AppSettings["WebGatePort"]);
        public static string ProgramId => ConfigurationManager.AppSettings["ProgramId"];

        public static string ApiGateHost => ConfigurationManager.AppSettings["ApiGateHost"];

        public static int ApiGatePort => Convert.ToInt32(ConfigurationManager.AppSettings["ApiGatePort"]);

        /// <summary>
        /// Reading this also runs the DownloadPath getter, which may save the config file. If
        /// DownloadPath is empty, Path.Combine returns only the relative part, so the path resolves
        /// against the current working directory.
        /// </summary>
        public static string OverlayIniPath => Path.Combine(DownloadPath, "Overlay\\Settings.ini");

        #endregion

        #region App Settings

        /// <summary>
        /// This is the single write path for every appSettings-backed property. It updates the key
        /// if present and otherwise adds it, then saves the file and reloads the cached section.
        /// </summary>
        private static void SetAppSettingAndSave(string key, string value)
        {
            // OpenExeConfiguration returns an editable object separate from the cached
            // ConfigurationManager.AppSettings, so changes made to it are invisible to readers
            // until saved and refreshed.
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (configFile.AppSettings.Settings.AllKeys.Contains(key))
            {
                configFile.AppSettings.Settings[key].Value = value;
            }
            else
            {
                var kv = new KeyValueConfigurationElement(key, value);
                configFile.AppSettings.Settings.Add(kv);
            }

            try
            {
                // Modified mode writes only the changed entries. RefreshSection makes the next
                // ConfigurationManager.AppSettings read reload from disk; without it, getters
                // would keep returning the old value.
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (ConfigurationErrorsException e)
            {
                // Only ConfigurationErrorsException is handled: it is logged and a modal dialog is
                // shown, and the caller continues with the value unsaved. Any other exception
                // propagates to the caller.
                Logger.Instance.Error(e);
                new AlertWindow().ShowDialog("Settings file is read-only. don't save the App Setting.");
            }
        }

        /// <summary>
        /// The locale is matched by two-letter ISO name. An unknown or missing value falls back to
        /// the first entry of AppLanguage.Languages, which is then persisted so later reads match
        /// directly.
        /// </summary>
        public static AppLanguage Locale
        {
            get
            {
                var str = ConfigurationManager.AppSettings["Locale"];

                var lang = AppLanguage.Languages.FirstOrDefault(d => d.TwoLetterISOLanguageName == str);

                if (lang != null) return lang;

                // First() throws InvalidOperationException if AppLanguage.Languages is empty.
                lang = AppLanguage.Languages.First();

                SetAppSettingAndSave("Locale", lang.TwoLetterISOLanguageName);

                return lang;
            }
            set => SetAppSettingAndSave("Locale", value?.ToString());
        }

        public static int TrayMode
        {
            get
            {
                // A missing or non-integer value is replaced with 0 and saved. NotAskAnymore and
                // StopUpdate use the same pattern.
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(TrayMode)], out int trayMode))
                {
                    return trayMode;
                }

                trayMode = 0;
                SetAppSettingAndSave(nameof(TrayMode), trayMode.ToString());

                return trayMode;
            }
            set => SetAppSettingAndSave(nameof(TrayMode), value.ToString());
        }

        public static int StateAfterGameStart
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(StateAfterGameStart)], out int state))
                {
                    return state;
                }

                // WindowState.Normal is stored as its integer value 0. StateAfterGameEnd below
                // stores the same default.
                state = (int)WindowState.Normal;
                SetAppSettingAndSave(nameof(StateAfterGameStart), state.ToString());

                return state;
            }
            set => SetAppSettingAndSave(nameof(StateAfterGameStart), value.ToString());
        }

        public static int StateAfterGameEnd
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(StateAfterGameEnd)], out int state))
                {
                    return state;
                }

                state = (int)WindowState.Normal;
                SetAppSettingAndSave(nameof(StateAfterGameEnd), state.ToString());

                return state;
            }
            set => SetAppSettingAndSave(nameof(StateAfterGameEnd), value.ToString());
        }

        public static string LoginId
        {
            get
            {
                var loginId = ConfigurationManager.AppSettings["LoginId"];

                // An empty stored value also takes the default path, so each read of an empty
                // LoginId saves the file again. DownloadPath, InstallPath and the other string
                // settings below behave the same way.
                if (!IsNullOrEmpty(loginId))
                    return loginId;

                loginId = Empty;
                SetAppSettingAndSave("LoginId", loginId);

                return loginId;
            }
            set => SetAppSettingAndSave("LoginId", value);
        }

        public static int AutoLauncherRun
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(AutoLauncherRun)], out int autoLauncherRun))
                    return autoLauncherRun;

                autoLauncherRun = DefaultAutoLauncherRun;
                SetAppSettingAndSave(nameof(AutoLauncherRun), autoLauncherRun.ToString());

                return autoLauncherRun;
            }
            set => SetAppSettingAndSave(nameof(AutoLauncherRun), value.ToString());
        }

        public static int NotAskAnymore
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(NotAskAnymore)], out int notAskAnymore))
                    return notAskAnymore;

                notAskAnymore = 0;

                SetAppSettingAndSave(nameof(NotAskAnymore), notAskAnymore.ToString());
                return notAskAnymore;
            }
            set => SetAppSettingAndSave(nameof(NotAskAnymore), value.ToString());
        }

        public static bool IsInternetCafe
        {
            get
            {
                // bool.ToString writes "True" or "False", and bool.TryParse accepts either case,
                // so the stored value round-trips.
                if (bool.TryParse(ConfigurationManager.AppSettings[nameof(IsInternetCafe)], out bool isInternetCafe))
                    return isInternetCafe;

                isInternetCafe = false;
                SetAppSettingAndSave(nameof(IsInternetCafe), isInternetCafe.ToString());

                return isInternetCafe;
            }

            set => SetAppSettingAndSave(nameof(IsInternetCafe), value.ToString());
        }

        public static Rect MainWindowBounds
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(MainWindowBounds)];

                // No default is written here; Rect.Empty signals that no bounds were saved.
                // Malformed JSON is not caught, so a deserialization exception reaches the caller.
                return IsNullOrEmpty(str) ? Rect.Empty : JsonConvert.DeserializeObject<Rect>(str);
            }
            set
            {
                var json = JsonConvert.SerializeObject(value);
                SetAppSettingAndSave(nameof(MainWindowBounds), json);
            }
        }

        public static WindowState MainWindowStateBeforeClose
        {

            get
            {
                // The stored integer is cast directly to WindowState; the setter writes the enum
                // as an integer to match.
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(MainWindowStateBeforeClose)], out var state))
                {
                    return (WindowState)state;
                }

                var intialValue = WindowState.Normal;
                SetAppSettingAndSave(nameof(MainWindowStateBeforeClose), ((int)intialValue).ToString());

                return intialValue;
            }
            set => SetAppSettingAndSave(nameof(MainWindowStateBeforeClose), ((int)value).ToString());
        }

        public static int StopUpdate
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(StopUpdate)], out int stopUpdate))
                    return stopUpdate;

                stopUpdate = 0;

                SetAppSettingAndSave(nameof(StopUpdate), stopUpdate.ToString());
                return stopUpdate;
            }
            set => SetAppSettingAndSave(nameof(StopUpdate), value.ToString());
        }

        public static int AutoUpdate
        {
            get
            {
                // In safe mode this always returns StopUpdateOption.Stop and overwrites the stored
                // value with it on every read, whatever was stored before.
                if (Utils.IsSafeMode())
                {
                    var autoUpdate = (int)StopUpdateOption.Stop;
                    SetAppSettingAndSave(nameof(AutoUpdate), autoUpdate.ToString());
                    return autoUpdate;
                }

                // 평소 Default 값
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(AutoUpdate)], out int autoUpdate_default))
                    return autoUpdate_default;
                
                // Outside safe mode, a missing or unparsable value also defaults to Stop.
                autoUpdate_default = (int)StopUpdateOption.Stop;

                SetAppSettingAndSave(nameof(AutoUpdate), autoUpdate_default.ToString());
                return autoUpdate_default;
            }
            set => SetAppSettingAndSave(nameof(AutoUpdate), value.ToString());
        }

        public static string DownloadPath
        {
            get
            {
                var path = ConfigurationManager.AppSettings["DownloadPath"];

                if (!IsNullOrEmpty(path)) return path;

                path = Empty;
                SetAppSettingAndSave("DownloadPath", path);

                return path;
            }

            set => SetAppSettingAndSave("DownloadPath", value);
        }

        public static string InstallPath
        {
            get
            {
                var path = ConfigurationManager.AppSettings["InstallPath"];

                if (!IsNullOrEmpty(path)) return path;

                path = Empty;
                SetAppSettingAndSave("InstallPath", path);

                return path;
            }

            set => SetAppSettingAndSave("InstallPath", value);
        }

        public static string SelectServerGameId
        {
            get
            {
                var path = ConfigurationManager.AppSettings["SelectServerGameId"];

                if (!IsNullOrEmpty(path)) return path;

                path = Empty;
                SetAppSettingAndSave("SelectServerGameId", path);

                return path;
            }

            set => SetAppSettingAndSave("SelectServerGameId", value);
        }

        public static string LastSelectedGameId
        {
            get
            {
                var appKey = ConfigurationManager.AppSettings["LastSelectedGameId"];

                if (!IsNullOrEmpty(appKey)) return appKey;

                appKey = Empty;
                SetAppSettingAndSave("LastSelectedGameId", appKey);

                return appKey;
            }

            set => SetAppSettingAndSave("LastSelectedGameId", value);
        }

        public static string PlayGameList
        {
            get
            {
                var appKey = ConfigurationManager.AppSettings["PlayGameList"];

                if (!IsNullOrEmpty(appKey)) return appKey;

                appKey = Empty;
                SetAppSettingAndSave("PlayGameList", appKey);

                return appKey;
            }

            set
            {
                // The list is kept as comma-terminated text. Split therefore yields a trailing
                // empty entry: "a,b," becomes ["a","b",""], a count of 3.
                var path = ConfigurationManager.AppSettings["PlayGameList"];

                // When the stored list has more than 50 entries, the value is moved to the front.
                // Otherwise, or when the key is absent, the whole setting is replaced by the value
                // followed by a single comma.
                if (path != null)
                {
                    var keys = path.Split(",".ToCharArray()).ToList();
                    if (keys.Count() > 50)
                    {
                        // Remove drops only the first matching entry. The rebuild skips empty
                        // entries, so the trailing empty piece from Split does not accumulate, and
                        // it appends a comma after each kept key.
                        if (keys.Contains(value)) keys.Remove(value);

                        keys.Insert(0, value);

                        var sb = new StringBuilder();
                        foreach (var s in keys)
                        {
                            if (!IsNullOrEmpty(s))
                                sb.Append(s + ',');
                        }

                        SetAppSettingAndSave("PlayGameList", sb.ToString());
                    }

                    else
                        SetAppSettingAndSave("PlayGameList", value + ',');
                }

                else
                    SetAppSettingAndSave("PlayGameList", value + ',');
            }
        }

        /// <summary>
        /// Returns null when the setting is missing or empty. Checking through the PlayGameList
        /// getter also writes an empty value for a missing key.
        /// </summary>
        public static List<string> GetPlayGameListFromConfig()
        {
            if (IsNullOrEmpty(PlayGameList))
            {
                return null;
            }

            var playGameKeysStr = ConfigurationManager.AppSettings["PlayGameList"];
            // The result includes the trailing empty entry produced by the final comma.
            var keys = playGameKeysStr.Split(",".ToCharArray()).ToList();

            // With more than 50 entries the list is returned and left stored. Otherwise the stored
            // setting is cleared to empty before the parsed keys are returned.
            if (keys.Count() > 50) return keys;

            SetAppSettingAndSave("PlayGameList", Empty);
            return keys;

        }

        /// <summary>
        /// The list is stored as JSON encrypted by StringCipher; the getter decrypts first and then
        /// deserializes. A missing or empty value yields null and is logged at debug level.
        /// </summary>
        public static IList<SavedUserId> SavedUserIds
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(SavedUserIds)];

                if (IsNullOrEmpty(str))
                {
                    Logger.Instance.Debug(@"IsNullOrEmpty");
                    return null;
                }

                return JsonConvert.DeserializeObject<IList<SavedUserId>>(StringCipher.Decrypt(str));
            }
            set
            {
                // A null or empty list is stored as the encryption of an empty string rather than
                // as an empty value.
                var str = StringCipher.Encrypt(value == null || value.Count == 0 ? string.Empty : JsonConvert.SerializeObject(value));
                SetAppSettingAndSave(nameof(SavedUserIds), str);
            }
        }

        public static bool IsSaveUserId
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(IsSaveUserId)];

                // When the value is missing or unparsable, TryParse leaves the result false.
                // Unlike most getters, nothing is written back.
                bool.TryParse(str, out var value);

                return value;
            }
            set => SetAppSettingAndSave(nameof(IsSaveUserId), value.ToString());
        }

        /// <summary>
        /// Reads GameSettings as plain JSON and returns an empty list for a missing value, after
        /// saving an empty string. A JSON "null" deserializes to null, so callers such as
        /// LoadGameSetting still check for null.
        /// </summary>
        public static IList<GameSetting> GameSettings
        {
            get
            {
                var jsonConvertedAppKeys = ConfigurationManager.AppSettings["GameSettings"];

                if (IsNullOrEmpty(jsonConvertedAppKeys))
                {
                    jsonConvertedAppKeys = Empty;
                    SetAppSettingAndSave("GameSettings", jsonConvertedAppKeys);
                    return new List<GameSetting>();
                }
                else
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<IList<GameSetting>>(jsonConvertedAppKeys);
                    }
                    catch (JsonException jsonException)
                    {
                        // Plain JSON failed, so the stored text is treated as ciphered. It is
                        // decrypted and rewritten as plain JSON, so the next read succeeds on the
                        // first attempt.
                        Logger.Instance.Error(jsonException);

                        try
                        {
                            var correctedJsonStringFormat = StringCipher.Decrypt(jsonConvertedAppKeys);

                            SetAppSettingAndSave("GameSettings", correctedJsonStringFormat);

                            return JsonConvert.DeserializeObject<IList<GameSetting>>(correctedJsonStringFormat);
                        }
                        catch (Exception exception)
                        {
                            // If decryption or the second parse fails, the error is logged and an
                            // empty list is returned; the stored text is left unchanged when
                            // decryption itself fails.
                            Logger.Instance.Error(exception);
                            return new List<GameSetting>();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Non-JSON failures of the first parse are also logged and mapped to an
                        // empty list, so the getter does not throw for bad stored data.
                        Logger.Instance.Error(exception);
                        return new List<GameSetting>();
                    }

                }
            }
            set
            {
                // An empty list is stored as an empty string; the next read goes through the
                // missing-value path and returns a new empty list.
                if (value == null || value.Count == 0)
                {
                    SetAppSettingAndSave(nameof(GameSettings), Empty);
                    return;
                }

                string json = JsonConvert.SerializeObject(value);
                SetAppSettingAndSave(nameof(GameSettings), json);
            }
        }

        /// <summary>
        /// Upserts by GameId: any existing entry for the game is removed and the new one is
        /// appended, so an updated game moves to the end. The ?? is needed because
        /// GameRegionSettings returns null when nothing is stored.
        /// </summary>
        public static void SaveGameRegionSetting(GameRegionSetting game)
        {
            var settings = GameRegionSettings ?? new List<GameRegionSetting>();

            var a = settings.FirstOrDefault(s => s.GameId == game.GameId);

            if (a != null) settings.Remove(a);

            settings.Add(game);

            GameRegionSettings = settings;
        }

        /// <summary>
        /// Moves gameId to the end of the list, adding it if absent. For example, ["a","b"] saved
        /// with "a" becomes ["b","a"]. Remove takes only the first occurrence, and a null or empty
        /// gameId skips the removal and is simply appended.
        /// </summary>
        public static void SaveGameInstalledByLauncher(string gameId)
        {
            var appKeys = GamesInstalledByLauncher ?? new List<string>();

            if (!IsNullOrEmpty(appKeys.FirstOrDefault(s => s == gameId)))
            {
                appKeys.Remove(gameId);
            }

            appKeys.Add(gameId);

            GamesInstalledByLauncher = appKeys;
        }

        public static IList<string> GamesInstalledByLauncher
        {
            get
            {
                var json = ConfigurationManager.AppSettings[nameof(GamesInstalledByLauncher)];

                // A missing or empty value is saved as an empty string and reported as null rather
                // than as an empty list.
                if (IsNullOrEmpty(json))
                {
                    json = Empty;
                    SetAppSettingAndSave(nameof(GamesInstalledByLauncher), json);

                    return null;
                }

                // Malformed JSON is not caught here, so the exception propagates.
                // GameRegionSettings below behaves the same.
                return JsonConvert.DeserializeObject<IList<string>>(json);
            }

            set
            {
                if (value == null || value.Count == 0)
                {
                    SetAppSettingAndSave(nameof(GamesInstalledByLauncher), string.Empty);
                    return;
                }

                string json = JsonConvert.SerializeObject(value);
                SetAppSettingAndSave(nameof(GamesInstalledByLauncher), json);
            }
        }

        public static IList<GameRegionSetting> GameRegionSettings
        {
            get
            {
                var json = ConfigurationManager.AppSettings[nameof(GameRegionSettings)];

                if (IsNullOrEmpty(json))
                {
                    json = Empty;
                    SetAppSettingAndSave(nameof(GameRegionSettings), json);
                    return null;
                }

                return JsonConvert.DeserializeObject<IList<GameRegionSetting>>(json);
            }

            set
            {
                if (value == null || value.Count == 0)
                {
                    SetAppSettingAndSave(nameof(GameRegionSettings), string.Empty);
                    return;
                }

                string json = JsonConvert.SerializeObject(value);
                SetAppSettingAndSave(nameof(GameRegionSettings), json);
            }
        }

        /// <summary>
        /// Returns the first entry whose GameId matches, or null when none matches or the list
        /// deserialized to null.
        /// </summary>
        public static GameSetting LoadGameSetting(string gameId)
        {
            var settings = GameSettings;

            if (settings == null)
                return null;

            return settings.FirstOrDefault(s => s.GameId == gameId);
        }

        /// <summary>
        /// Upserts like SaveGameRegionSetting: the old entry for the same GameId is removed and the
        /// new one is appended. The setter then serializes the whole list.
        /// </summary>
        public static void SaveGameSetting(GameSetting game)
        {
            var settings = GameSettings ?? new List<GameSetting>();

            var a = settings.FirstOrDefault(s => s.GameId == game.GameId);

            if (a != null) settings.Remove(a);

            settings.Add(game);

            GameSettings = settings;
        }

        public static int UseMicrophone
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(UseMicrophone)], out int value))
                {
                    return value;
                }

                // The default field is read at call time, so a change to DefaultUseMicrophone
                // affects later fallbacks. UseWebcam and UseChromaKey follow the same pattern.
                value = Settings.AppSettings.DefaultUseMicrophone;
                SetAppSettingAndSave(nameof(UseMicrophone), value.ToString());

                return value;
            }
            set => SetAppSettingAndSave(nameof(UseMicrophone), value.ToString());
        }

        public static string Microphone
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(Microphone)];

                if (!IsNullOrEmpty(str)) return str;

                str = Empty;
                SetAppSettingAndSave(nameof(Microphone), str);

                return str;
            }

            set => SetAppSettingAndSave(nameof(Microphone), value);
        }

        public static int UseWebcam
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(UseWebcam)], out int value))
                {
                    return value;
                }

                value = Settings.AppSettings.DefaultUseWebcam;
                SetAppSettingAndSave(nameof(UseWebcam), value.ToString());

                return value;
            }
            set => SetAppSettingAndSave(nameof(UseWebcam), value.ToString());
        }

        public static string Webcam
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(Webcam)];

                if (!IsNullOrEmpty(str)) return str;

                str = Empty;
                SetAppSettingAndSave(nameof(Webcam), str);

                return str;
            }

            set => SetAppSettingAndSave(nameof(Webcam), value);
        }

        public static Rect WebcamWidgetRect
        {
            get
            {
                var str = ConfigurationManager.AppSettings[nameof(WebcamWidgetRect)];

                // The default rect is returned without being saved when nothing is stored. It is
                // also returned, after logging, when the stored JSON cannot be parsed.
                var value = DefaultWebcamWidgetRect;

                if (IsNullOrEmpty(str)) return value;

                try
                {
                    value = JsonConvert.DeserializeObject<Rect>(str);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                }

                return value;
            }
            set
            {
                // Rect is a struct, so rounding changes only this local copy before it is
                // serialized. Math.Round rounds halves to even: 10.5 becomes 10 and 11.5 becomes
                // 12.
                value.X = Math.Round(value.X, 0);
                value.Y = Math.Round(value.Y, 0);
                value.Width = Math.Round(value.Width, 0);
                value.Height = Math.Round(value.Height, 0);
               
                var json = JsonConvert.SerializeObject(value);
                SetAppSettingAndSave(nameof(WebcamWidgetRect), json);
            }
        }

        public static int UseLiveChatView
        {
            get
            {
                // These values live in the LiveChat section of the overlay INI file, not in the
                // config file. Blank or whitespace counts as missing, and non-numeric text makes
                // Convert.ToInt32 throw.
                var str = IniHelper.ReadIniFile("LiveChat", nameof(Settings.AppSettings.UseLiveChatView), OverlayIniPath);
                if (!IsNullOrWhiteSpace(str)) return Convert.ToInt32(str);

                var value = Settings.AppSettings.DefaultUseLiveChatView;

                IniHelper.WriteIniFile("LiveChat", nameof(Settings.AppSettings.UseLiveChatView), value.ToString(), OverlayIniPath);

                return value;
            }
            set => IniHelper.WriteIniFile("LiveChat", nameof(Settings.AppSettings.UseLiveChatView), value.ToString(), OverlayIniPath);
        }

        public static Rect LiveChatWidgetRect
        {
            get
            {
                var str = IniHelper.ReadIniFile("LiveChat", nameof(Settings.AppSettings.LiveChatWidgetRect), OverlayIniPath);
                // The rect is stored as a JSON string inside the INI file. A missing value is
                // written with the bottom-right default computed at startup.
                if (!IsNullOrWhiteSpace(str)) return JsonConvert.DeserializeObject<Rect>(str);

                IniHelper.WriteIniFile("LiveChat", nameof(Settings.AppSettings.LiveChatWidgetRect), JsonConvert.SerializeObject(DefaultLiveChatWidgetRect), OverlayIniPath);

                return DefaultLiveChatWidgetRect;
            }
            set => IniHelper.WriteIniFile("LiveChat", nameof(Settings.AppSettings.LiveChatWidgetRect), JsonConvert.SerializeObject(value), OverlayIniPath);
        }

        public static int UseChromaKey
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(UseChromaKey)], out int value))
                {
                    return value;
                }

                value = Settings.AppSettings.DefaultUseChromaKey;

                SetAppSettingAndSave(nameof(UseChromaKey), value.ToString());

                return value;
            }
            set => SetAppSettingAndSave(nameof(UseChromaKey), value.ToString());
        }

        public static int ChromaKeyColor
        {
            get
            {
                // A missing or non-integer color is replaced with 0 and saved.
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(ChromaKeyColor)], out int value))
                {
                    return value;
                }

                var defaultValue = 0;

                SetAppSettingAndSave(nameof(ChromaKeyColor), defaultValue.ToString());

                return defaultValue;
            }
            set => SetAppSettingAndSave(nameof(ChromaKeyColor), value.ToString());
        }

        public static int ChromaKeySimilarity
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(ChromaKeySimilarity)], out int value))
                {
                    // Only integers from 15 to 255 inclusive are accepted. For example, "300"
                    // parses but is out of range and "abc" does not parse; both are reset to 15,
                    // which is saved and returned.
                    if(value >= 15 &&  value <= 255)
                    {
                        return value;
                    }
                }

                SetAppSettingAndSave(nameof(ChromaKeySimilarity), Settings.AppSettings.DefaultChromaKeySimilarity.ToString());

                return Settings.AppSettings.DefaultChromaKeySimilarity;
            }
            // The setter stores any value, and the getter replaces an out-of-range value on its
            // next read.
            set => SetAppSettingAndSave(nameof(ChromaKeySimilarity), value.ToString());
        }

        public static int BroadcastingQuality
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[nameof(BroadcastingQuality)], out int value))
                {
                    return value;
                }

                // A missing or non-integer value defaults to the integer value of
                // Quality.VBR1080P_2500, which is then saved.
                var defaultValue = (int) Quality.VBR1080P_2500;

                SetAppSettingAndSave(nameof(BroadcastingQuality), defaultValue.ToString());

                return defaultValue;
            }
            set => SetAppSettingAndSave(nameof(BroadcastingQuality), value.ToString());
        }

        public static int UseOverlayHotkey
        {
            get
            {
                // This value is read from the Overlay section of the INI file. Blank text counts
                // as missing, and non-numeric text makes Convert.ToInt32 throw.
                var str = IniHelper.ReadIniFile("Overlay", nameof(Settings.AppSettings.UseOverlayHotkey), OverlayIniPath);
                if (!IsNullOrWhiteSpace(str)) return Convert.ToInt32(str);

                var value = Settings.AppSettings.DefaultUseOverlayHotkey;

                IniHelper.WriteIniFile("Overlay", nameof(Settings.AppSettings.UseOverlayHotkey), value.ToString(), OverlayIniPath);

                return value;
            }
            set => IniHelper.WriteIniFile("Overlay", nameof(Settings.AppSettings.UseOverlayHotkey), value.ToString(), OverlayIniPath);
        }

        public static string BroadcastingStartHotkey
        {
            get
            {
                // The broadcasting hotkeys are kept as raw strings in the Broadcasting section of
                // the INI file; the close hotkey below follows the same pattern.
                var str = IniHelper.ReadIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingStartHotkey), OverlayIniPath);
                if (!IsNullOrWhiteSpace(str)) return str;

                var value = DefaultStartHotkey;
                IniHelper.WriteIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingStartHotkey), value, OverlayIniPath);

                return value;
            }
            set => IniHelper.WriteIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingStartHotkey), value, OverlayIniPath);
        }


        public static string BroadcastingCloseHotkey
        {
            get
            {
                var str = IniHelper.ReadIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingCloseHotkey), OverlayIniPath);
                if (!IsNullOrWhiteSpace(str)) return str;

                var value = DefaultCloseHotkey;
                IniHelper.WriteIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingCloseHotkey), value, OverlayIniPath);

                return value;
            }
            set => IniHelper.WriteIniFile("Broadcasting", nameof(Settings.AppSettings.BroadcastingCloseHotkey), value, OverlayIniPath);
        }

        /// <summary>
        /// Reads each INI-backed setting once so that any missing key is written with its default,
        /// leaving the overlay INI file fully populated. The results are discarded; the reads exist
        /// only for that side effect.
        /// </summary>
        public static void WarmupOverlayIniSettings()
        {
            var useHotkey = UseOverlayHotkey;
            var startHotkey = BroadcastingStartHotkey;
            var closeHotkey = BroadcastingCloseHotkey;
            _ = UseLiveChatView;
            var position = LiveChatWidgetRect;
        }

        #endregion

        /// <summary>
        /// Uses the TypeDescriptor converter for TV and accepts text only if the converter reports
        /// it valid. For example, with int, "42" gives true and 42, while "abc" gives false and 0.
        /// </summary>
        private static bool TryParseStringValue<TV>(string value, out TV settingValue)
        {
            var tc = TypeDescriptor.GetConverter(typeof(TV));
            if (tc != null)
            {
                if (tc.IsValid(value))
                {
                    settingValue = (TV) tc.ConvertFromString(value);
                    return true;
                }
            }

            settingValue = default(TV);
            return false;
        }

        /// <summary>
        /// Generic form of the read-or-write-default pattern: when the stored text does not convert
        /// to T, defaultValue is saved under key and returned.
        /// </summary>
        public static T GetSetting<T>(string key, T defaultValue = default(T))
        {
            if (TryParseStringValue(ConfigurationManager.AppSettings[key], out T value))
            {
                return value;
            }

            SetSetting(key, defaultValue);

            return defaultValue;
        }

        /// <summary>
        /// Stores value.ToString(), so value must be non-null; for types whose ToString is not
        /// accepted back by their converter, GetSetting will not read the value back.
        /// </summary>
        public static void SetSetting<T>(string key, T value)
        {
            SetAppSettingAndSave(key, value.ToString());
        }
    }
}

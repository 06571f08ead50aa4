/*
 * Wires up the settings window's commands, loads the available languages, and reacts to property
 * changes on the view model. LoadData assigns the commands and fills Languages from launcher
 * information. The PropertyChanged handler compares the changed property's name against strings
 * read from an embedded table. Depending on the match, it either restores the current game and
 * language selection and shows a confirmation, or re-runs microphone and webcam validation.
 * GetResourceText fetches a named member from a localization object at runtime.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core;
using Fenberia.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.CSharp.RuntimeBinder;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        private async Task LoadData()
        {
            // Both streamer commands use IsStreamerSettingEnabled as their can-execute check, so
            // they stay disabled whenever it returns false.
            RequestStreamerSettingCommand = new RelayCommand(RequestStreamerSetting, IsStreamerSettingEnabled);
            SaveStreamerSettingCommand = new RelayCommand(SaveSettingsAsync, IsStreamerSettingEnabled);
            LoadSettingsCommand = new RelayCommand(LoadSettingsAsync);
            SaveSettingsCommand = new RelayCommand(SaveSettingsAsync2);
            RefreshSettingsCommand = new RelayCommand(RefreshSettingsAsync);
            OpenHelpLinkCommand = new RelayCommand(OpenHelpLink);

            // GetLauncherInfomation runs synchronously, and Task.FromResult only wraps its result,
            // so the await continues at once.
            var launcher = await Task.FromResult(launcherService_.GetLauncherInfomation());
            Languages = launcher.AppLanguages.ToList();

            // These commands are assigned only after the launcher call returns, so an exception
            // there leaves them unset.
            ValidateHotkeyCommand = new RelayCommand(ValidateHotkeyAsync);
            CheckWebcamCommand = new RelayCommand(CheckWebcamAsync);
            ResetSelectedGameCommand = new RelayCommand(ResetSelectedGame);
            ResetGameSettingCommand = new RelayCommand(ResetGameSetting);
            ResetTargetGameCommand = new RelayCommand(ResetTargetGame);
            ResetTargetLanguageCommand = new RelayCommand(ResetTargetLanguage);
        }

        private async void SettingWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == EmbeddedStrings.ReadString(49573))
            {
                // Changes raised while loading are ignored, so the selection is not reset during
                // initial population.
                if (IsLoading)
                {
                    return;
                }

                SelectedGame = CurrentGame;
                // The stored integer becomes a flag: any nonzero value means true.
                IsGameChanged = ResourceReader.ReadInt32(17280) != 0;
                SelectedLanguage = CurrentLanguage;
                IsLanguageChanged = ResourceReader.ReadInt32(17284) != 0;
                StatusMessage = string.Empty;

                string message = GetResourceText(LocalizationManager.Strings, EmbeddedStrings.ReadString(49643));
                await ConfirmWindow.ShowAsync(message, "", "", "");
            }
            else if (propertyName == EmbeddedStrings.ReadString(49610))
            {
                // This property affects both devices, so both are re-validated.
                ValidateMicrophone();
                ValidateWebcam();
            }
            else if (propertyName == EmbeddedStrings.ReadString(17600))
            {
                ValidateMicrophone();
            }
            else if (propertyName == EmbeddedStrings.ReadString(17648))
            {
                ValidateWebcam();
            }
        }

        /// <summary>
        /// Builds a dynamic member-get call site for the given key and invokes it on the resource
        /// object. A missing member, or a value that isn't a string, fails at runtime instead of at
        /// compile time.
        /// </summary>
        private static string GetResourceText(object resource, string key)
        {
            var site = CallSite<Func<CallSite, object, object>>.Create(
                Binder.GetMember(CSharpBinderFlags.None, key, typeof(SettingWindowViewModel),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            return (string)(dynamic)site.Target(site, resource);
        }
    }
}

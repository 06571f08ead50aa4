/*
 * Asks the user to confirm clearing the cache. On Yes, it points the data and cache folder
 * properties at fixed locations and sets the delete and init flags. On No, it sends a restart
 * request through the default messenger instead.
 */
using Fenberia.Controls;
using Fenberia.Controls.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data;
using Fenberia.Infrastructure;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs;
using System;
using System.IO;
using System.Windows;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        private async void RequestClearCache(object obj)
        {
            string Title = LocalizationManager.Strings.ClearCacheTitle;
            string message = LocalizationManager.Strings.ClearCacheMessage;
            string detail = LocalizationManager.Strings.ClearCacheDetail;
            // Any result other than Yes or No matches no case, so every property stays unchanged
            // and nothing is sent.
            switch (await ConfirmWindow.ShowAsync(Title, message, detail, true, false, false))
            {
                case ConfirmWindowResult.Yes:
                    DataFolderPath = Path.Combine(KnownFolders.GetPath(KnownFolder.LocalAppDataLow), "LauncherData");
                    // On a 64-bit system this resolves the 32-bit Program Files folder; on a
                    // 32-bit system it resolves the regular one.
                    var programFiles = Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles);
                    CacheFolderPath = Path.Combine(programFiles, @"sugoroku\Cache");
                    IsPleaseDelete = true;
                    IsInit = true;
                    break;
                case ConfirmWindowResult.No:
                    Messenger.Default.Send("RestartLauncher");
                    break;
            }
        }
    }
}

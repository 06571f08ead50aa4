using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fenberia.Data;
using JetBrains.Annotations;
using Fenberia.Data.Models.Games;
using ElneRex.Services;
using ElneRex.ViewModels;

namespace ElneRex.Dialogs {
    /// <summary>
    /// GameStatusDebugWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GameStatusDebugWindow : Window, INotifyPropertyChanged {

        private IGameWorkManager _gwm;
        private ProgressAreaViewModel _progressViewModel;

        public IGameWorkManager Gwm {
            get => _gwm;
            set => Set(nameof(Gwm), ref _gwm, value);
        }

        public ProgressAreaViewModel ProgressViewModel {
            get => _progressViewModel;
            set => Set(nameof(ProgressViewModel), ref _progressViewModel, value);
        }

        public GameStatusDebugWindow() {
            InitializeComponent();
        }

        private async void GameStatusDebugWindow_OnLoaded(object sender, RoutedEventArgs e) {
            var list = await GameServiceUtil.ReadServerConfigWithOffline();
            // The query is lazy, so GetUpdater runs again each time the list view enumerates it
            // rather than once here.
            gameListView.ItemsSource = list.SelectMany(d => d.Games).Select(d => d.GetUpdater());
            statusListBox.ItemsSource = Mwm.Widgets;
            // The status text binds to the Gwm property of Mwm, not to this window's own Gwm
            // property.
            statusTextBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Gwm)) { Source = Mwm });
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [NotifyPropertyChangedInvocator]
        protected virtual bool Set<T>(string propertyName, ref T storage, T value) {
            // Equal values raise no PropertyChanged, so bindings only refresh on a real change.
            if (Equals(storage, value)) {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private async void ButtonBase_OnClick(object sender, RoutedEventArgs e) {
            // The switch matches on each button's Content text, so renaming a caption in the XAML
            // silently disables its branch.
            var name = ((Button) sender).Content.ToString();
            switch (name) {
                case "ButtonViewServerConfig":
                    GameServiceUtil.RequireForceLocalServerConfig(this, Mwm);
                    break;
                case "ButtonApplyServerConfig":
                {
                    // Without a selected game both apply buttons do nothing.
                    if (gameListView.SelectedItem == null) return;
                    await GameServiceUtil.ApplyServerConfig((IGameUpdater) gameListView.SelectedItem);
                    break;
                }
                case "ButtonApplySyntheticConfig": {
                    if (gameListView.SelectedItem == null) return;
                    var updater = (IGameUpdater) gameListView.SelectedItem;

                    // The synthetic job carries a single Unspecified status for the selected
                    // updater.
                    var gw = new GameWork {
                        GameUpdater = updater,
                        UpdaterStatuses = new List<UpdaterStatus> { UpdaterStatus.Unspecified }
                    };

                    // The job is queued with fastInitModified and fastMd5Hash set to true.
                    Mwm.Add(gw, fastInitModified: true, fastMd5Hash: true);
                    break;
                }
            }
        }
    }
}

using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using AldeNo;
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    /// <summary>Whether the launcher data the main window reads has been loaded (by SetupAppAsync).</summary>
    public enum LauncherConfigLoadingState
    {
        WaitingForLoading,
        Loaded
    }

    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private ICommand screenCaptureCommand;

        public LauncherConfigLoadingState LauncherConfigLoadingState =>
            launcher == null ? LauncherConfigLoadingState.WaitingForLoading : LauncherConfigLoadingState.Loaded;

        public ScreenCaptureManager ScreenCaptureManager { get; } = new ScreenCaptureManager();

        /// <summary>The screen capture key saves a picture of the main window.</summary>
        public ICommand ScreenCaptureCommand =>
            screenCaptureCommand ?? (screenCaptureCommand = new RelayCommand(() => ScreenCaptureManager.ScreenCaptureRequest(Application.Current.MainWindow)));

        public void OnMainWindowActivated()
        {
            Logger.Instance.Info("main window activated");
        }

        public void OnMainWindowDeactivated()
        {
            Logger.Instance.Info("main window deactivated");
        }
    }
}

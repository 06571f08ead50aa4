/*
 * Shows an error window with a message, optional details and one of two button rows, then carries
 * out whichever action the user picks. The caller must set ShowRestartPanel before SetParam,
 * because SetParam reads it to choose the row; SetErrorInfo does this for you. Buttons and the
 * Enter key close the window. Depending on the action, they may first sign out, restart the
 * launcher, send the home URL or request the launcher's stop URL.
 */
using System;
using System.Windows;

namespace ElneRex.Controls
{
    using Fenberia.Data;
    using Fenberia.Data.Models;
    using CommonServiceLocator;
    using ElneRex.Common;
    using ElneRex.ViewModels;
    using Formula.Services.ThirdPartySignIn;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ErrorWindow : Window, IParams
    {
        public ErrorWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Any parameter that is not CommonData is ignored and leaves the window unfilled.
        /// </summary>
        public void SetParam(object parameter)
        {
            var data = parameter as CommonData;
            if (data == null)
            {
                return;
            }

            // Title is dereferenced directly, so it must not be null; SetErrorInfo ensures this by
            // defaulting it to string.Empty.
            this.messageText.Text = data.Title.Replace("오류코드 ", "0000");
            if (!string.IsNullOrEmpty(data.Message))
            {
                this.detailsTextBox.Text = data.Message;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the details area's layout space.
                this.detailsGrid.Visibility = Visibility.Hidden;
            }

            // A null Owner leaves the window unowned; a non-Window value makes the cast throw.
            this.Owner = (Window)data.Owner;

            if (this.ShowRestartPanel)
            {
                this.restartPanel.Visibility = Visibility.Visible;
                this.buttonPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.restartPanel.Visibility = Visibility.Collapsed;
                this.buttonPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Changing this after SetParam does not switch the visible panel, but it still changes
        /// what RESTART and Enter do.
        /// </summary>
        public bool ShowRestartPanel { get; set; }

        /// <summary>
        /// Shows an error PopupHelper built: CommonData1 is the message, CommonData2 the details and
        /// CommonData3 whether the restart row is offered.
        /// </summary>
        public void SetErrorInfo(CommonData data)
        {
            this.ShowRestartPanel = data.CommonData3;
            data.Title = data.CommonData1 ?? string.Empty;
            data.Message = data.CommonData2;
            this.SetParam(data);
        }

        /// <summary>
        /// The button's Tag picks the action; a missing or unknown tag does nothing and leaves the
        /// window open.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var tag = (sender as Button)?.Tag?.ToString();

            switch (tag)
            {
                case "MAIN":
                    // If Launcher or its Settings is null, the message is still sent, with a null
                    // Url.
                    MessagesHelper.Instance.Send<OpenUrlMessage>(new OpenUrlMessage { Url = Launcher.Instance?.Settings?.HomeUrl });
                    this.Close();
                    break;

                case "CLOSE":
                    // CloseApp is async void, so the window closes without waiting for the stop
                    // request.
                    this.CloseApp();
                    this.Close();
                    break;

                case "RESTART":
                    // Without the restart panel, RESTART only closes the window.
                    if (this.ShowRestartPanel)
                    {
                        this.Logout(true);
                        this.Close();
                    }
                    else
                    {
                        this.Close();
                    }
                    break;

                case "LOGOUT":
                    {
                        this.Logout(false);
                        this.Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Korea wraps the stop URL through GetGgsIndexUrl, the three other listed regions send it
        /// unchanged, and any other region throws ArgumentOutOfRangeException.
        /// </summary>
        private async void CloseApp()
        {
            var l = await LauncherService.Instance.GetLauncherAsync();
            var url = l?.GetStopUrl() ?? string.Empty;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            switch (ServiceInfoProvider.ServiceInfo.RegionType)
            {
                case ServiceRegionType.Korea:
                    url = await ThirdPartySignInUrlFactory.GetGgsIndexUrl(url, true);
                    break;

                case ServiceRegionType.Taiwan:
                case ServiceRegionType.Japan:
                case ServiceRegionType.NorthAmerica:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Rechecked because the Korea conversion may yield an empty URL.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            using var http = new System.Net.Http.HttpClient();
            // The response is not inspected.
            await http.GetAsync(url);
        }

        /// <summary>Signs the session out; with restart, the launcher then starts again.</summary>
        private async void Logout(bool restart)
        {
            // The cast assumes the registered provider is a LauncherServiceLocator; any other type
            // throws InvalidCastException.
            var locator = (LauncherServiceLocator)ServiceLocator.Current.GetInstance<ILauncherServiceProvider>();
            await locator.SignOutAsync();
            if (restart)
            {
                // The restart happens only after sign-out has completed.
                locator.RestartApp();
            }
        }

        /// <summary>
        /// Enter behaves like the RESTART button; other keys are left unhandled.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            if (this.ShowRestartPanel)
            {
                this.Logout(true);
                this.Close();
            }
            else
            {
                this.Close();
            }
        }
    }
}

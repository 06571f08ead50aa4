using System;
using System.Windows;

namespace ElneRex.Controls
{
    using Fenberia.Data;
    using Fenberia.Data.Models;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ErrorWindow : Window, IParams
    {
        public ErrorWindow()
        {
            this.InitializeComponent();
        }

        public void SetParam(object parameter)
        {
            var data = parameter as CommonData;
            if (data == null)
            {
                return;
            }

            // Title must be non-null here, or Replace throws.
            this.messageText.Text = data.Title.Replace("오류코드 ", "0000");
            if (!string.IsNullOrEmpty(data.Message))
            {
                this.detailsTextBox.Text = data.Message;
            }
            else
            {
                // Hidden, not Collapsed, so the details row keeps its space.
                this.detailsGrid.Visibility = Visibility.Hidden;
            }

            this.Owner = data.Owner;

            // ShowRestartPanel must be set before SetParam, because only SetParam reads it to
            // choose which button row is visible; both rows share grid row 2.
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

        public bool ShowRestartPanel { get; set; }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var tag = (sender as Button)?.Tag?.ToString();

            switch (tag)
            {
                case "MAIN":
                    Configure.Instance.OpenMainPage();
                    this.Close();
                    break;

                case "CLOSE":
                    this.CloseApp();
                    this.Close();
                    break;

                case "RESTART":
                    // The RESTART button is only visible when ShowRestartPanel is true, so the
                    // else branch only closes the window.
                    if (this.ShowRestartPanel)
                    {
                        Configure.Instance.Logout(true);
                        this.Close();
                    }
                    else
                    {
                        this.Close();
                    }
                    break;

                case "LOGOUT":
                    {
                        Configure.Instance.Logout(false);
                        this.Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs fire-and-forget from the CLOSE button: the window closes before the stop request
        /// finishes, and an exception here (including an unknown region) is not caught by the
        /// caller.
        /// </summary>
        private async void CloseApp()
        {
            var l = await Configure.Instance.GetLauncher();
            var url = l?.GetStopUrl() ?? string.Empty;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            // Only Korea signs the stop address before the request; the listed other regions send
            // it unchanged, and any other region throws.
            switch (Configure.Instance.ServiceInfo.RegionType)
            {
                case ServiceRegionType.Korea:
                    url = await Configure.Instance.GetAuthorizedUrl(url, true);
                    break;

                case ServiceRegionType.Taiwan:
                case ServiceRegionType.Japan:
                case ServiceRegionType.NorthAmerica:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Signing can return an empty address, in which case no request is sent.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            await Utility.RequestAsync(url);
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Enter acts like RESTART when the restart row is shown, and otherwise only closes the
            // window.
            if (this.ShowRestartPanel)
            {
                Configure.Instance.Logout(true);
                this.Close();
            }
            else
            {
                this.Close();
            }
        }
    }
}

/*
 * Builds the sign-in page address from the launcher's base URI, the service region and the
 * selected account type, and exposes it as a bindable property. CheckSignInAsync writes the
 * address into SignInAddress on every path and returns true. When the base address lacks a fixed
 * marker, a suffix from embedded strings is picked by region type. When it has the marker, the
 * bare base is used, and two named servers first show a confirmation dialog and reset the account
 * type. RefreshSession hands off to the locator to resume login.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;

using Core;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using GalaSoft.MvvmLight.Messaging;
using AldeNo;
using Newtonsoft.Json;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        private async Task<bool> CheckSignInAsync()
        {
            // An ordinal search: a missing marker sends control to the region switch. For example,
            // a Taiwan region gives SignInPageUrl followed by embedded string 51403.
            if (SignInPageUrl.IndexOf("2.4.3.125", StringComparison.Ordinal) < 0)
            {
                switch (ServiceRegionProvider.GetServiceRegionType(ServiceRegion))
                {
                    case ServiceRegionType.Default:
                        {
                            // Falls back to the default server URL when SelectedAccountType or its launcher
                            // URL is null.
                            string serverUrl = (SelectedAccountType?.NCSLauncherUrl) ?? "https://ncs-dev.cysano.com";

                            if (serverUrl == "qa.ncs.pelrolin.jp")
                            {
                                SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51288);
                            }
                            else if (serverUrl == "stg.ncs.pelrolin.jp")
                            {
                                SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51331);
                            }
                            else
                            {
                                SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51376);
                            }
                            break;
                        }
                    case ServiceRegionType.Korea:
                        // Korea is the one region type in this switch that uses the base address
                        // without a suffix.
                        SignInAddress = SignInPageUrl;
                        break;
                    case ServiceRegionType.Taiwan:
                        SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51403);
                        break;
                    case ServiceRegionType.Japan:
                        SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51424);
                        break;
                    default:
                        SignInAddress = SignInPageUrl + EmbeddedStrings.ReadString(51376);
                        break;
                }

                return true;
            }

            // With the marker present, this region keeps the bare base address and shows no
            // dialog.
            if (ServiceRegion == ServiceRegions.NCS)
            {
                SignInAddress = SignInPageUrl;
                return true;
            }

            string url = (SelectedAccountType?.NCSLauncherUrl) ?? "https://ncs-dev.cysano.com";

            // For these two servers, the user sees a localized message before the selection moves
            // to the first account type. The address stays the bare base.
            if (url == "qa.ncs.pelrolin.jp" || url == "stg.ncs.pelrolin.jp")
            {
                string title = (string)LocalizationManager.Strings.Body_FromNCL_Ncicity;
                string message = (string)LocalizationManager.Strings.Body_IntroParticipationNciti;

                await ConfirmWindow.ShowAsync(title, message, null, true, false, false);

                // Yields null when AccountTypes is empty.
                SelectedAccountType = AccountTypes.FirstOrDefault();
            }

            SignInAddress = SignInPageUrl;
            return true;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it.
        /// </summary>
        private async void RefreshSession()
        {
            await Locator.ResumeLoginAsync();
        }

        private string signInAddress;

        /// <summary>The sign-in page of the launcher (its base address).</summary>
        private string SignInPageUrl => Launcher?.BaseUri ?? string.Empty;

        /// <summary>The sign-in page address picked for the region and server.</summary>
        public string SignInAddress
        {
            get => signInAddress;
            // Stores the value through Set and raises a property change notification for bindings.
            set => Set(() => SignInAddress, ref signInAddress, value);
        }
    }
}

/*
 * Turns a device signup outcome into display state for a result screen. The constructor reads the
 * result once and fills either the success fields (title, today's date, device name) or the
 * failure fields (title, result code, a command), logging a page view in both cases. On failure,
 * the command looks up a URL for the stored error code and opens it. Each property raises change
 * notification through Set.
 */
using Fenberia.Controls.Infrastructure;
using Fenberia.Infrastructure;
using NP.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ElneRex.Helpers;
using ElneRex.Models;
using ElneRex.Properties;

namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public class DeviceAuthSignupResultViewModel : DeviceAuthViewModelBase
    {
        public DeviceAuthSignupResultViewModel(DeviceSignupResult deviceSignupResult, IAppInsights logger)
        {
            IsSuccess = deviceSignupResult.IsSuccess;

            if (deviceSignupResult.IsSuccess)
            {
                ResultTitleMessage = LocalizationManager.Strings.DeviceSignupSuccessTitle;
                // Local date formatted as four-digit year, two-digit month and two-digit day,
                // separated by dots.
                SignupDate = DateTime.Now.ToString("yyyy.MM.dd");
                DeviceName = deviceSignupResult.DeviceName;

                logger.TrackPageView("DeviceSignup");
            }
            else
            {
                // A failure without an error code throws, so no view model is built; the URL
                // lookup in OpenWebToResolveErrorViewModel needs this code.
                if (string.IsNullOrWhiteSpace(deviceSignupResult.ErrorCode))
                {
                    throw new ArgumentException("Aborting Device Signup due to missing error code");
                }

                // The raw error code is kept apart from the displayed ErrorCode, which shows
                // ResultCode instead.
                _abortErrorCode = deviceSignupResult.ErrorCode;

                ResultTitleMessage = LocalizationManager.Strings.DeviceSignupFailedTitle;
                ErrorCode = deviceSignupResult.ResultCode;

                // The command exists only on failure; after a success OpenWebToResolveError stays
                // null.
                OpenWebToResolveError = new AsyncRelayCommand(() => OpenWebToResolveErrorViewModel());

                // The failure page view uses the same name as the success view and tells them
                // apart by the ErrorCode property.
                logger.TrackPageView("DeviceSignup", 
                    new[] { new KeyValuePair<string, string>("ErrorCode", deviceSignupResult.ResultCode.ToString()) });
            }
        }

        /// <summary>
        /// Asks the service info for a URL matching the stored error code, then stops silently if
        /// the result is null or whitespace.
        /// </summary>
        private async Task OpenWebToResolveErrorViewModel()
        {
            var downloadLink = await ServiceInfoProvider.ServiceInfo.GetUrlAsync(_abortErrorCode, false);

            if (string.IsNullOrWhiteSpace(downloadLink))
            {
                return;
            }

            ElneRex.CefHandlers.LauncherHelpers.LaunchUrl(downloadLink);
        }

        public bool IsSuccess
        {
            get { return _isSuccess; }

            set
            {
                Set(() => IsSuccess, ref _isSuccess, value);
            }
        }

        public string ResultTitleMessage
        {
            get { return _resultTitleMessage; }

            set
            {
                Set(() => ResultTitleMessage, ref _resultTitleMessage, value);
            }
        }

        public string SignupDate
        {
            get { return _signupDate; }

            set
            {
                Set(() => SignupDate, ref _signupDate, value);
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }

            set
            {
                Set(() => DeviceName, ref _deviceName, value);
            }
        }

        public string ErrorCode
        {
            get { return _errorCode; }

            set
            {
                Set(() => ErrorCode, ref _errorCode, value);
            }
        }

        public ICommand OpenWebToResolveError
        {
            get { return _openWebToResolveError; }

            set
            {
                Set(() => OpenWebToResolveError, ref _openWebToResolveError, value);
            }
        }

        private bool _isSuccess;

        private string _resultTitleMessage;
    
        private string _signupDate;
  
        private string _deviceName;

        private string _errorCode;

        private ICommand _openWebToResolveError;

        /// <summary>
        /// Set only in the failure branch, so it stays null after a success.
        /// </summary>
        private readonly string _abortErrorCode;
    }
}

/*
 * Carries the outcome of a device sign-up as a plain settable object with no behaviour of its own:
 * a success flag, the device's name, id and Uuid, and the error details.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using AldeNo;
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Fenberia.Data;
using System.Windows.Controls;
using Newtonsoft.Json;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace ElneRex.Models
{
    public class DeviceSignupResult
    {
        public DeviceSignupResult()
        {

        }

        /// <summary>
        /// Starts false, so a result whose flag is never set reads as a failed sign-up.
        /// </summary>
        public bool IsSuccess { get; set; } = false;

        public string DeviceName { get; set; }

        /// <summary>
        /// Kept apart from ResultCode; both stay null until a caller assigns them.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Code of the platform's answer, shown and tracked when the sign-up failed.
        /// </summary>
        public string ResultCode { get; set; }

        public string DeviceId { get; set; }

        public string Uuid { get; set; }

        public string UriToResolveError { get; set; }
    }
}

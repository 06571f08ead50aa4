using System;
using ElneRex.Exceptions;
using Fenberia.Controls;
using GalaSoft.MvvmLight.Threading;
using NcStreamer.Remote;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Shared context of the streaming helpers; its Logger writes to the launcher's log and shows
    /// the streamer's errors.
    /// </summary>
    public class ContextManager
    {
        public static ContextManager Instance { get; } = new ContextManager();

        public ContextLogger Logger { get; } = new ContextLogger();
    }

    public class ContextLogger
    {
        public void Debug(string message)
        {
            AldeNo.Logger.Instance.Debug(message);
        }

        public void ErrorDebug(Exception ex)
        {
            AldeNo.Logger.Instance.Error(ex);
        }

        /// <summary>
        /// Logs the streamer's error as an NcStreamerException and shows its message on the UI thread.
        /// </summary>
        public void ShowErrorDialog(ErrorCategory category, int error, string reason)
        {
            var ex = new NcStreamerException(category, error, reason);
            AldeNo.Logger.Instance.Error(ex);
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messages.ShowMessage(IO.Swagger.Lang.LangModel.Instance.Lang.Error, ex.Message, null, null));
        }
    }

    /// <summary>
    /// Fixed values of the streamer link. The default microphone and the on-air status are named as
    /// the streamer names them.
    /// </summary>
    public static class Values
    {
        public const int ConnectionTimerTicksInMilliseconds = 1000;

        public const string DefaultMicDeviceId = "default";

        public const int DefaultMicVolume = 100;

        public const string NcStreamingStatusString = "streaming";
    }
}

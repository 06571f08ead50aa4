/*
 * Keeps one shared link to an external streamer through NcStreamer.Remote and mirrors its
 * connection and on-air state as observable properties. A dispatcher timer polls until the
 * remoting server is available, subscribes to the remote's events once, then keeps asking it to
 * connect; the connected event stops the timer and the exit event restarts it. Settings go out as
 * a queue of cold tasks, one request at a time: each response handler dequeues and runs the next.
 * StreamerSettingRequestCompleted reports true when the queue drains, or false when a step finds
 * the streamer gone or an error arrives. A started event decodes the channel and hands the stream
 * values on to the BRADELIOClient.
 */
using System;
using System.Text;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ElneRex.Services;
using AldeNo;
using CommonServiceLocator;

namespace ElneRex.Helpers
{
    public class NcStreamerRemoteManager : ObservableObject
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the constructor is public, so other
        /// instances can still be made and would not share this state.
        /// </summary>
        private static NcStreamerRemoteManager _Instance;
        public static NcStreamerRemoteManager Instance
        {
            get
            {
                return _Instance ?? (_Instance = new NcStreamerRemoteManager());
            }
        }

        public NcStreamerRemoteManager()
        {

        }

        /// <summary>
        /// Set only by InitializeStreamerRemote, and the tick handler checks it first, so
        /// initialization and handler subscription happen once per instance.
        /// </summary>
        bool _StreamerEnabled = false;

        /// <summary>
        /// Set true by the started, metadata and matching status events, false by exit or a
        /// non-matching status; while true, SendSettingsToStreamer leaves out the quality step.
        /// </summary>
        private bool _IsOnAir = false;
        public bool IsOnAir
        {
            get { return _IsOnAir; }
            set { Set(() => IsOnAir, ref _IsOnAir, value); }
        }

        private bool _IsConnected = false;
        public bool IsConnected
        {
            get { return _IsConnected; }
            set { Set(() => IsConnected, ref _IsConnected, value); }
        }

        /// <summary>
        /// Created once by StartRemoteConnectionCheckTimer; the connected handler stops it and the
        /// exit handler restarts it.
        /// </summary>
        DispatcherTimer _Timer = null;

        /// <summary>
        /// Pending steps of the current settings batch. Null means no batch, so
        /// RunSendStreamingTask does nothing; an empty queue means every step was sent, so the next
        /// response reports success.
        /// </summary>
        ConcurrentQueue<Task> _SendStreamingTasks = null;

        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace or invoke it;
        /// the raiser below tolerates null.
        /// </summary>
        public Action<bool> StreamerSettingRequestCompleted;

        private void RaiseStreamerSettingRequestCompletedEvent(bool isSucceeded)
        {
            if (StreamerSettingRequestCompleted == null)
                return;

            StreamerSettingRequestCompleted(isSucceeded);
        }
        

        #region Streamer Event Handling

        /// <summary>
        /// All handlers are attached before Start is called, and the flag is set so later ticks go
        /// on to Connect instead of initializing again.
        /// </summary>
        void InitializeStreamerRemote()
        {
            NcStreamer.Remote.NcStreamerRemote.Initialize();
            var streamerRemote = NcStreamer.Remote.NcStreamerRemote.Get();

            streamerRemote.StreamerConnectedEventReceived += OnStreamerConnectedEventReceived;
            streamerRemote.StreamerExitEventReceived += OnStreamerExitEventReceived;
            streamerRemote.StreamerStatusRequestResultReceived += OnStreamerStatusRequestResultReceived;
            streamerRemote.StreamerStartedEventReceived += OnStreamerStartedEventReceived;
            streamerRemote.StreamerMetadataUpdateEventReceived += OnStreamerMetadataUpdateEventReceived;
            streamerRemote.StreamerErrorReceived += OnStreamerErrorReceived;
            streamerRemote.StreamingQualityChangedEventReceived += OnStreamingQualityChangedEventReceived;
            streamerRemote.MicOnResponseReceived += OnMicOnResponseReceived;
            streamerRemote.MicOffResponseReceived += OnMicOffResponseReceived;
            streamerRemote.WebcamOnResponseReceived += OnWebcamOnResponseReceived;
            streamerRemote.WebcamOffResponseReceived += OnWebcamOffResponseReceived;
            streamerRemote.ChromaKeyOnResponseReceived += OnChromaKeyOnResponseReceived;
            streamerRemote.ChromaKeyOffResponseReceived += OnChromaKeyOffResponseReceived;

            _StreamerEnabled = true;
            streamerRemote.Start();
        }

        /// <summary>
        /// Three outcomes per tick: server unavailable logs and waits, first availability
        /// initializes and returns, and later ticks request a connection.
        /// </summary>
        void OnRequestStatusTick(Object sender, EventArgs e)
        {
            if (!NcStreamer.Remote.NcStreamerRemote.IsRemotingServerAvailable)
            {
                ContextManager.Instance.Logger.Debug("IsRemotingServerAvailable was false.");
                return;
            }

            if (!_StreamerEnabled)
            {
                InitializeStreamerRemote();
                return;
            }

            // Connect is repeated on each tick until OnStreamerConnectedEventReceived sets
            // IsConnected and stops the timer.
            var dummyVariable = NcStreamer.Remote.NcStreamerRemote.Get();
            if (dummyVariable != null)
            {
                if (!IsConnected)
                    dummyVariable.Connect();
            }
            
        }

        /// <summary>
        /// The request is sent only when the remote reports Connected; otherwise the call does
        /// nothing and no result arrives.
        /// </summary>
        public void RequestStatus()
        {
            var dummyVariable = NcStreamer.Remote.NcStreamerRemote.Get();
            if (dummyVariable != null)
            {
                if (dummyVariable.Status == NcStreamer.Remote.RemoteStatus.Connected)
                    dummyVariable.RequestStatus();
            }
        }

        public void RequestExit()
        {
            var dummyVariable = NcStreamer.Remote.NcStreamerRemote.Get();
            if (dummyVariable != null)
            {
                if (dummyVariable.Status == NcStreamer.Remote.RemoteStatus.Connected)
                    dummyVariable.RequestExit();
            }
        }

        /// <summary>
        /// Calling again reuses the existing timer and only restarts it if stopped; the first call
        /// creates it on the UI dispatcher at Background priority, ticking every
        /// Values.ConnectionTimerTicksInMilliseconds.
        /// </summary>
        public void StartRemoteConnectionCheckTimer()
        {
            if (_Timer != null)
            {
                if (!_Timer.IsEnabled)
                {
                    _Timer.Start();
                }

                return;
            }

            _Timer = new DispatcherTimer(TimeSpan.FromMilliseconds(Values.ConnectionTimerTicksInMilliseconds), DispatcherPriority.Background, OnRequestStatusTick, DispatcherHelper.UIDispatcher);
            _Timer.Start();
        }

        /// <summary>
        /// Builds an ordered batch of microphone, webcam, chroma key and, when not on air, quality
        /// steps; each step sends one request and waits for its response handler to trigger the
        /// next. Not being connected fails at once with false.
        /// </summary>
        public void SendSettingsToStreamer(bool useMicrophone, bool useWebcam, string webcamDeviceId, Rect webcamWidgetRect, bool useChromaKey, uint chromaKeyColor, int chromaKeySimilarity, string quality)
        {
            if (!IsConnected)
            {
                RaiseStreamerSettingRequestCompletedEvent(false);
                return;
            }

            // A new queue replaces any earlier batch, so responses still pending from it now
            // advance this one.
            _SendStreamingTasks = new ConcurrentQueue<Task>();
            // Each step checks the connection again because it runs only after the previous step's
            // response, by which time the streamer may have left; it then drops the batch and
            // reports false.
            Task configureMicrophoneTask = new Task(() =>
            {
                var streamerHandle = NcStreamer.Remote.NcStreamerRemote.Get();
                if (streamerHandle is null || streamerHandle.Status != NcStreamer.Remote.RemoteStatus.Connected)
                {
                    ResetStreamingTasks();
                    return;
                }

                if (useMicrophone)
                {
                    streamerHandle.RequestMicOn(Values.DefaultMicDeviceId, Values.DefaultMicVolume);
                    return;
                }
                streamerHandle.RequestMicOff();
            });
            _SendStreamingTasks.Enqueue(configureMicrophoneTask);

            Task configureWebcamTask = new Task(() =>
            {
                var streamerHandle = NcStreamer.Remote.NcStreamerRemote.Get();
                if (streamerHandle is null || streamerHandle.Status != NcStreamer.Remote.RemoteStatus.Connected)
                {
                    ResetStreamingTasks();
                    return;
                }

                if (useWebcam)
                {
                    // The Rect's double coordinates are narrowed to float for the request.
                    streamerHandle.RequestWebcamOn(webcamDeviceId, (float)webcamWidgetRect.Left, (float)webcamWidgetRect.Top, (float)webcamWidgetRect.Width, (float)webcamWidgetRect.Height);
                    return;
                }
                streamerHandle.RequestWebcamOff();
            });
            _SendStreamingTasks.Enqueue(configureWebcamTask);

            Task configureChromaKeyTask = new Task(() =>
            {
                var streamerHandle = NcStreamer.Remote.NcStreamerRemote.Get();
                if (streamerHandle is null || streamerHandle.Status != NcStreamer.Remote.RemoteStatus.Connected)
                {
                    ResetStreamingTasks();
                    return;
                }

                if (useChromaKey)
                {
                    streamerHandle.RequestChromaKeyOn(chromaKeyColor, chromaKeySimilarity);
                    return;
                }
                streamerHandle.RequestChromaKeyOff();
            });
            _SendStreamingTasks.Enqueue(configureChromaKeyTask);

            // The quality step is skipped while on air, so a batch has three steps then and four
            // otherwise.
            if (!IsOnAir)
            {
                Task setQualityTask = new Task(() =>
                {
                    var streamerHandle = NcStreamer.Remote.NcStreamerRemote.Get();
                    if (streamerHandle is null || streamerHandle.Status != NcStreamer.Remote.RemoteStatus.Connected)
                    {
                        ResetStreamingTasks();
                        return;
                    }
                    streamerHandle.SetStreamingQuality(quality);
                });
                _SendStreamingTasks.Enqueue(setQualityTask);
            }

            if (_SendStreamingTasks == null || _SendStreamingTasks.Count == 0)
            {
                RaiseStreamerSettingRequestCompletedEvent(false);
                return;
            }

            // Runs only the first step; the rest are run from the response handlers.
            RunSendStreamingTask();
        }

        /// <summary>
        /// Trace for four steps: this call runs the mic step; the mic response runs webcam; the
        /// webcam response runs chroma key; its response runs quality; the quality response finds
        /// the queue empty and raises true.
        /// </summary>
        private void RunSendStreamingTask()
        {
            if (_SendStreamingTasks == null)
                return;

            if (_SendStreamingTasks.Count == 0)
            {
                RaiseStreamerSettingRequestCompletedEvent(true);
                return;
            }

            Task task = null;
            if (_SendStreamingTasks.TryDequeue(out task))
            {
                // RunSynchronously executes the cold task on the calling thread, so its request is
                // sent before this method returns.
                task.RunSynchronously();
            }
        }

        /// <summary>
        /// Nulling the queue makes any later response a no-op in RunSendStreamingTask, so the
        /// failed batch cannot go on to report success.
        /// </summary>
        private void ResetStreamingTasks()
        {
            _SendStreamingTasks = null;
            RaiseStreamerSettingRequestCompletedEvent(false);
        }

        /// <summary>
        /// The URL is forwarded only when a remote exists and IsConnected is true; otherwise it is
        /// dropped.
        /// </summary>
        public void SendBRADELIOStreamingUrl(string url)
        {
            var streamerHandler = NcStreamer.Remote.NcStreamerRemote.Get();
            if (streamerHandler != null)
            {
                if (IsConnected)
                    streamerHandler.SendBRADELIOStreamingUrl(url);
            }
        }

        void OnStreamerConnectedEventReceived()
        {
            IsConnected = true;
            _Timer.Stop();	// stop connection check timer.
            ContextManager.Instance.Logger.Debug("Streamer connected.");
        }

        /// <summary>
        /// Only status is used; IsOnAir is true just when it equals Values.NcStreamingStatusString
        /// exactly, with an ordinal, case-sensitive comparison.
        /// </summary>
        void OnStreamerStatusRequestResultReceived(string status, string qualityLevel, string currentInputOrder, string totalInputOrderLength)
        {
            if (string.Equals(status, Values.NcStreamingStatusString))
            {
                IsOnAir = true;
            }
            else
            {
                IsOnAir = false;
            }
        }

        /// <summary>
        /// If the server is unavailable the timer stays stopped until
        /// StartRemoteConnectionCheckTimer is called again.
        /// </summary>
        void OnStreamerExitEventReceived()
        {
            IsConnected = false;
            IsOnAir = false;
            // restart streamer connection check timer
            if (NcStreamer.Remote.NcStreamerRemote.IsRemotingServerAvailable)
            {
                _Timer.Start();
            }
            ContextManager.Instance.Logger.Debug("Streamer exited.");
        }

        void OnStreamerStartedEventReceived(string channel, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9, string value10)
        {
            IsOnAir = true;
            ContextManager.Instance.Logger.Debug("Streamer started.");

            string urlEncodedChannelName = channel;
            // Missing Base64 padding is restored before decoding: a 10-character channel gives (4
            // - 10 % 4) % 4 = 2 '=' signs, and an 8-character one gives (4 - 0) % 4 = 0.
            var bytes = System.Convert.FromBase64String(urlEncodedChannelName + (new string('=', (4 - channel.Length % 4) % 4)));
            var urlDecodedChannelName = (string)System.Text.Encoding.UTF8.GetString(bytes);

            // The client is resolved from the service locator on each event; an exception from
            // BeginBRADELIOStreaming skips EndStreamingTransition and is only logged.
            var tclient = ServiceLocator.Current.GetInstance<BRADELIOClient>();
            try
            {
                // The helper's generic value fields are passed on in a different order than they
                // arrive; keep this mapping in step with the BeginBRADELIOStreaming parameters.
                tclient.BeginBRADELIOStreaming(urlDecodedChannelName, value5, value7, value9, value8, value2, value10, value3, value1);
                tclient.EndStreamingTransition();
            }
            catch (Exception ex)
            {
                ContextManager.Instance.Logger.ErrorDebug(ex);
            }
        }

        void OnStreamerMetadataUpdateEventReceived(string metadata)
        {
            // The metadata text is not read; the event alone marks the stream as on air and ends
            // the client's transition.
            IsOnAir = true;
            ContextManager.Instance.Logger.Debug("Streamer metadata updated.");
            ServiceLocator.Current.GetInstance<BRADELIOClient>().EndStreamingTransition();
        }

        void OnStreamerErrorReceived(NcStreamer.Remote.ErrorCategory category, int error, string reason)
        {
            ContextManager.Instance.Logger.Debug($"CATEGORY : {category}, ERROR : {error}, REASON : {reason}");
            ContextManager.Instance.Logger.ShowErrorDialog(category, error, reason);
            // Any running batch ends here with false, and the completion event also fires when no
            // batch is running.
            ResetStreamingTasks();
        }

        private void OnStreamingQualityChangedEventReceived(bool isSucceeded)
        {
            ContextManager.Instance.Logger.Debug("Streaming quality changed : " + isSucceeded.ToString());
            // A failure drops a running batch; success, or any result with no batch, falls
            // through, and RunSendStreamingTask ignores a null queue.
            if (!isSucceeded && _SendStreamingTasks != null)
            {
                ResetStreamingTasks();
                return;
            }
            RunSendStreamingTask();
        }

        /// <summary>
        /// This and the webcam and chroma key handlers below carry no result, so each only advances
        /// the batch to its next step.
        /// </summary>
        private void OnMicOnResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Mic on response received.");
            RunSendStreamingTask();
        }

        private void OnMicOffResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Mic off response received.");
            RunSendStreamingTask();
        }

        private void OnWebcamOnResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Webcam on response received.");
            RunSendStreamingTask();
        }

        private void OnWebcamOffResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Webcam off response received.");
            RunSendStreamingTask();
        }

        private void OnChromaKeyOnResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Chroma key on response received.");
            RunSendStreamingTask();
        }

        private void OnChromaKeyOffResponseReceived()
        {
            ContextManager.Instance.Logger.Debug("Chroma key off response received.");
            RunSendStreamingTask();
        }
        #endregion

    }
}

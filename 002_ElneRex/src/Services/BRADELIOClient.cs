/*
 * Runs a live broadcast through the shared ApiClient. BeginBRADELIOStreaming stores the caller's
 * settings through InitializeBRADELIOParameters and starts the broadcast, and the video id the
 * service returns replaces the stored one. A successful start creates a static repeating timer
 * that pings the service. A null ping result, or a tick with no stored parameters, calls
 * StopStreamingAsync, which clears both the timer and the parameters, so the next start must
 * initialize again. Failures show an error message built from the service's latest result and are
 * logged.
 */
using Fenberia.Data.Models.NPData;
using Core;
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using FormulaNetworkPlatform.SDK;
namespace ElneRex.Services {
    /// <summary>
    /// Starts, pings and stops a broadcast using settings from InitializeBRADELIOParameters, which must
    /// run before StartStreamingAsync.
    /// </summary>
    public class BRADELIOClient {
        private ApiClient BRADELIOService {
            // Read from the data manager on every access, so each call uses whatever client the
            // manager holds at that moment.
            get { return NCDataManager.SharedInstance().BRADELIOApiClient; }
        }

        //start streaming scope
        async public Task StartStreamingAsync() {
            StartStreamingResult createResult = null;

            // Any exception is logged and swallowed, including a NullReferenceException when no
            // parameters were initialized, so createResult stays null and control falls into the
            // error branch below.
            try { createResult = await this.BRADELIOService.StartStreamingAsync(this.bradelioParameters.m_serviceProvider, this.bradelioParameters.m_privacy, this.bradelioParameters.m_accessToken, this.bradelioParameters.m_description, this.bradelioParameters.m_channelId, this.bradelioParameters.m_id); } catch (Exception ex) { NCLogging.Log(ex); }

            if (createResult != null) {
                // The service's id replaces the one passed in, and later pings and the stop call
                // send this id.
                this.bradelioParameters.m_id = createResult.VideoId;
                NCLogging.Log(createResult.ToString());
                // The ping timer is started only after a successful start.
                this.BRADELIOPingTimerInitialize();
                NCLogging.Log("Video ID:" + this.bradelioParameters.m_id);
            }
            else {
                this.ParameterErrorProcess("Live streaming start failed");
            }
        }
        //start streaming scope end
        
        //stop streaming scope
        async public Task StopStreamingAsync() {
            StopStreamingResult stopResult = null;

            // With no parameters there is no service call, but the timer is still stopped below.
            // Exceptions from the service call are not caught here.
            if (this.bradelioParameters != null) {
                stopResult = await this.BRADELIOService.StopStreamingAsync(this.bradelioParameters.m_serviceProvider, this.bradelioParameters.m_accessToken, this.bradelioParameters.m_id);
                if (stopResult == null)
                    this.ParameterErrorProcess("Live streaming Stop failed: " + this.bradelioParameters);
                else
                {
                    NCLogging.Log("Live streaming stopped: " + this.bradelioParameters);
                }
            }
            // Runs after both a failed and a successful stop, so the timer and parameters are
            // cleared either way.
            this.StopPingTimer();
        }
        //stop streaming scope end

        //ping test scope
        private void BRADELIOPingTimerInitialize() {
            // The timer field is static, so one timer is shared by every instance; a second start
            // while it exists keeps the existing timer and its handler.
            if (BRADELIOPingTimer == null) {
                BRADELIOPingTimer = new System.Timers.Timer();
                // Elapsed fires on thread pool threads and repeats at the interval until Stop is
                // called.
                BRADELIOPingTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.PingTimerRestartProcess);
                BRADELIOPingTimer.Interval = NCConstants.C_BRADELIO_PING_INTERVAL;
                BRADELIOPingTimer.Enabled = true;
                NCLogging.Log("BRADELIO ping timer started");
            }
        }

        private void StopBRADELIOPingTimerIfItsActivated() {
            if (BRADELIOPingTimer != null) {
                BRADELIOPingTimer.Stop();
                // Clearing the field lets the next successful start create a fresh timer.
                BRADELIOPingTimer = null;
            }
        }

        private void StopPingTimer() {
            this.StopBRADELIOPingTimerIfItsActivated();
            if (this.bradelioParameters != null)
                this.bradelioParameters = null;
        }

        private async Task PingProcessAsync(object sender, EventArgs e) {
            if (this.bradelioParameters != null) {
                BRADELIOPingResult result = await this.BRADELIOService.PingAsync(this.bradelioParameters.m_accessToken, this.bradelioParameters.m_id);

                // A null result means the ping failed, so the broadcast is stopped, which also
                // stops this timer.
                if (result == null) {
                    this.ParameterErrorProcess("Receive Ping result is null: " + this.bradelioParameters);
                    await this.StopStreamingAsync();
                }
            }
            else {
                // A tick that arrives after the parameters were cleared only stops the timer
                // again.
                await this.StopStreamingAsync();
            }
        }

        /// <summary>
        /// An async void handler for the timer; exceptions from PingProcessAsync are caught
        /// and logged here.
        /// </summary>
        async private void PingTimerRestartProcess(object sender, System.Timers.ElapsedEventArgs e) {
            // Without this catch, an exception from an async void method would be rethrown on the
            // timer's thread instead of being logged.
            try { await this.PingProcessAsync(sender, e); } catch (Exception ex) { NCLogging.Log(ex); }
        }
        //ping test scope end

        /// <summary>
        /// Called when the streamer goes on air: takes the broadcast's parameters and starts it at the
        /// service; the transition lasts until EndStreamingTransition.
        /// </summary>
        public void BeginBRADELIOStreaming(string gameWindowTitle, string serviceProvider, string postUrl, string videoId, string channelId, string privacy, string accessToken, string description, string userPage) {
            // The flag stays true until a caller invokes EndStreamingTransition; nothing in this
            // class resets it.
            this.IsInStreamingTransition = true;
            this.InitializeBRADELIOParameters(gameWindowTitle, serviceProvider, postUrl, videoId, channelId, privacy, accessToken, description, userPage);
            // The task is not awaited, so start failures surface through it. Lookup exceptions
            // from InitializeBRADELIOParameters are thrown synchronously before it exists.
            this.StreamingStart = this.StartStreamingAsync();
        }

        public void EndStreamingTransition() {
            this.IsInStreamingTransition = false;
        }

        public bool IsInStreamingTransition { get; private set; }

        /// <summary>The start begun by BeginBRADELIOStreaming.</summary>
        public Task StreamingStart { get; private set; }

        //initialize parameter scope
        public void InitializeBRADELIOParameters(string gameWindowTitle, string serviceProvider, string postUrl, string videoId, string channelId, string privacy, string accessToken, string description, string userPage) {
            // Sources are matched by exact title, so streamer is either gameWindowTitle itself or
            // null.
            NCStreamerSource streamerSource = NCDataManager.SharedInstance().NCStreamerSources.FirstOrDefault((NCStreamerSource source) => gameWindowTitle == source.Title);
            string streamer = streamerSource == null ? null : streamerSource.Title;
            if (streamer == null)
                throw new Exception("can not find streamer");

            NCStreamerProvider mediaProvider = NCDataManager.SharedInstance().NCStreamerProviders.FirstOrDefault((NCStreamerProvider x) => serviceProvider == x.Title);
            if (mediaProvider == null)
                throw new Exception("can not find media provider");

            // Replaces any earlier parameters without stopping a broadcast that is already
            // running.
            this.bradelioParameters = new BradelioParameters
            {
                m_streamer = streamer,
                m_serviceProvider = mediaProvider.Title,
                m_privacy = mediaProvider.Privacys[privacy],
                m_postUrl = postUrl,
                m_id = videoId,
                m_channelId = channelId,
                m_accessToken = accessToken,
                m_description = description,
                m_startInLinux = NCConfig.SharedInstance().checkBRADELIOIsLinux(),
                m_userId = NCDataManager.SharedInstance().UserId,
                m_userPage = userPage,
            };
        }
        //initialize parameter scope end
        
        //error process scope
        private void ParameterErrorProcess(string errorString) {
            // The dialog text comes from the service's latest result, while errorString is only
            // written to the log.
            Fenberia.Controls.Messages.ShowMessage(IO.Swagger.Lang.LangModel.Instance.Lang.Error, NCUtils.NCNPErrorString(this.BRADELIOService.GetLatestResult()), null, null);
            NCLogging.Log(errorString);
        }
        //error process scope end

        static private System.Timers.Timer BRADELIOPingTimer;

        /// <summary>
        /// Set by InitializeBRADELIOParameters and cleared by StopPingTimer; while it is null, a ping
        /// tick stops the stream.
        /// </summary>
        BradelioParameters bradelioParameters;
    }
}

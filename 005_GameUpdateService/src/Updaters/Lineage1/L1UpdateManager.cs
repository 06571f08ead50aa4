/*
 * Drives one Lineage1 update run as a chain of states over a single provider: idle, then
 * downloading or recovering, then packing, then done. Each time a state is installed, the manager
 * moves its event handlers onto it and forwards its events to the subscriber registered for that
 * phase, logging progress every ten percent. StartAsync returns a task that ends when the done
 * state reports; a canceled result cancels it and every other result completes it. StopAsync asks
 * the current state to stop and returns that same task.
 */
using System;
using System.Threading.Tasks;
using AldeNo;
using PRIRAVIO.Lineage1;
using GameUpdateService.Models;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using GameUpdateService.Updaters.Lineage1.States;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    ///     L1 업데이터 통합 관리 클래스
    /// </summary>
    internal class L1UpdateManager
    {
        internal L1UpdateProvider Updater { get; } = new L1UpdateProvider();

        private ServerType _serverHost;

        private PackingVersion _packingVersion;


        private IL1UpdateState _updateState;

        private IL1SubscribeProvider _subscribeOptions;

        private readonly L1IntervalInvoker _progressLogger;

        /// <summary>
        ///     <see cref="L1UpdateManager" />의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="serverType"></param>
        /// <param name="packingVersion"></param>
        public L1UpdateManager(ServerType serverType, PackingVersion packingVersion = PackingVersion.DIVISION_PACKING)
        {
            // Assigned directly rather than through SetUpdateState, so no handlers are attached
            // until StartAsync installs a fresh idle state.
            _updateState = new L1IdleState(this);
            _progressLogger = new L1IntervalInvoker();
            // Going through the setters pushes the server type and packing version into the
            // provider at construction.
            ServerHost = serverType;
            PackingVersion = packingVersion;
        }

        /// <summary>
        ///     작업 경로
        /// </summary>
        public string WorkingPath
        {
            get => Updater.GetWorkingPath();
            set => Updater.SetWorkingPath(value);
        }

        /// <summary>
        ///     서버 호스트
        /// </summary>
        public ServerType ServerHost
        {
            get => _serverHost;
            set
            {
                _serverHost = value;
                Updater.SetServerType(_serverHost);
            }
        }

        /// <summary>
        ///     팩킹 버전
        /// </summary>
        public PackingVersion PackingVersion
        {
            get => _packingVersion;
            set
            {
                _packingVersion = value;
                Updater.SetPackingVersion(_packingVersion);
            }
        }

        /// <summary>
        ///     현재 단계
        /// </summary>
        public L1UpdatePhase CurrentPhase => _updateState.Phase;


        /// <summary>
        ///     업데이트 상태
        /// </summary>
        public bool Updating => _updateState.IsUpdating;

        /// <summary>
        ///     업데이트 상태 상태 변경자
        /// </summary>
        internal IL1UpdateState UpdateState
        {
            get => _updateState;
            set
            {
                // The log reads the old phase before SetUpdateState replaces it.
                WriteLogWithMessage($"상태 변경 [{_updateState.Phase}] -> [{value.Phase}]");

                SetUpdateState(value);
            }
        }

        private void ClearUpdateState()
        {
            _updateState.Started -= UpdateStateOnStarted;
            _updateState.Progress -= UpdateStateOnProgress;
            _updateState.Completed -= UpdateStateOnCompleted;
        }

        private void SetUpdateState(IL1UpdateState value)
        {
            if (_updateState != null)
            {
                ClearUpdateState();
            }

            _updateState = value;

            _updateState.Started += UpdateStateOnStarted;
            _updateState.Progress += UpdateStateOnProgress;
            _updateState.Completed += UpdateStateOnCompleted;

            // Only the done state completes the run's task. The handler is removed first so it is
            // never attached twice, and it is added after UpdateStateOnCompleted, so the done
            // phase's subscriber hears the result before the task is completed.
            if (_updateState.Phase == L1UpdatePhase.Done)
            {
                _updateState.Completed -= OnCompleted;
                _updateState.Completed += OnCompleted;
            }
        }

        /// <summary>
        ///     업데이트를 시작합니다.
        /// </summary>
        /// <param name="gamePath">게임 경로</param>
        /// <param name="isRecovery">복구 여부</param>
        /// <exception cref="L1AlreadyUpdateStartedException"></exception>
        public Task StartAsync(string gamePath, bool isRecovery, L1SubscribeConfigurator subscribeConfigurator)
        {
            // Idle and done states report not updating, so a finished run can be started again
            // while a running one cannot.
            if (Updating)
                throw new L1AlreadyUpdateStartedException("이미 시작 중입니다.");

            WriteLogWithMessage("시작 요청");

            InitializeUpdateState(isRecovery);

            _subscribeOptions = subscribeConfigurator.Build();

            OnStart(gamePath);

            return _updateCompletionSource.Task;
        }

        /// <summary>
        ///     업데이트를 중지합니다.
        /// </summary>
        public Task StopAsync()
        {
            if (!Updating)
                return Task.CompletedTask;

            WriteLogWithMessage("중지 요청");

            // This only asks the current state to halt its provider work; the returned task
            // finishes once the done state reports, and it is canceled if the result is Canceled.
            _updateState.Stop();
            return _updateCompletionSource.Task;
        }

        private void InitializeUpdateState(bool isRecovery)
        {
            // Removing the handlers again inside SetUpdateState is harmless, because removing a
            // delegate that is not attached does nothing.
            ClearUpdateState();
            SetUpdateState(new L1IdleState(this) { RecoveryMode = isRecovery });
        }

        /// <summary>
        ///     취소 예외를 발생 시킵니다.
        /// </summary>
        private void RaiseCancel()
        {
            // Awaiting the run's task then throws TaskCanceledException; the Try form does nothing
            // if the task has already finished.
            _updateCompletionSource.TrySetCanceled();
        }


        private System.Threading.Tasks.TaskCompletionSource<Object> _updateCompletionSource;

        /// <summary>
        ///     업데이트 상태 시작 이벤트가 호출 됩니다.
        /// </summary>
        /// <param name="path">작업할 경로 ex) > C:\lineage1\Client </param>
        protected virtual void OnStart(string path)
        {
            Updater.SetWorkingPath(path);
            // A new completion source is made for each run and must exist before Start, because
            // starting the idle state runs its transition immediately.
            _updateCompletionSource = new TaskCompletionSource<Object>();
            _updateState.Start();
        }

        private IL1Subscriber GetSubscriber(L1UpdatePhase phase)
        {
            // Uses the dictionary indexer of the built provider, so every phase that raises an
            // event needs an entry in the configurator; an entry set to null is tolerated by the
            // null-conditional calls below.
            var subscriber = _subscribeOptions.GetSubscriber(phase);

            return subscriber;
        }

        private void InvokeUpdateEvent(IL1UpdateState sender, Action<IL1Subscriber> eventInvoker)
        {
            var subscriber = GetSubscriber(sender.Phase);
            eventInvoker(subscriber);
        }

        private void UpdateStateOnStarted(object sender, FileCountUpdateStarted e)
        {
            var state = sender as IL1UpdateState;
            InvokeUpdateEvent(state, x => x?.OnStarted(e));

            // Resetting the interval counter makes the first progress report of each phase log,
            // whatever its percent.
            _progressLogger.Current = 0;
            WriteLogWithState(state, "시작");
        }

        private void UpdateStateOnProgress(object sender, FileCountReporter e)
        {
            var state = sender as IL1UpdateState;
            InvokeUpdateEvent(state, x => x?.OnProgress(e));
            // With interval 10, reports of 3%, 8% and 12% log at 3% (next mark 10) and at 12%
            // (next mark 20), and skip 8%.
            _progressLogger.Execute(e.Percent, () => WriteLogWithState(state, e));
        }

        private void UpdateStateOnCompleted(object sender, L1UpdateResult e)
        {
            var state = sender as IL1UpdateState;

            InvokeUpdateEvent(state, x => x?.OnCompleted(e));


            WriteLogWithState(state, $"완료 [{e.State}]");
        }


        private void OnCompleted(object sender, L1UpdateResult e)
        {
            WriteLogWithMessage($"완료 [{e.State}]");

            // Error results still complete the task normally; their errors reach callers only
            // through the subscriber's OnCompleted.
            if (e.State == L1ResultState.Canceled)
            {
                RaiseCancel();
                return;
            }

            _updateCompletionSource.TrySetResult(null);
        }

        private static void WriteLogWithState(IL1UpdateState state, FileCountReporter reporter)
        {
            // The cast truncates, so 99.9% is logged as 99%.
            WriteLogWithState(state, $"[진행률] {(int)reporter.Percent}%");
        }

        private static void WriteLogWithState(IL1UpdateState state, string message)
        {
            WriteLogWithMessage($"[{state.Phase}] {message}");
        }

        private static void WriteLogWithMessage(string message)
        {
            Logger.Instance.Info($"[L1 업데이트] {message}");
        }
    }
}

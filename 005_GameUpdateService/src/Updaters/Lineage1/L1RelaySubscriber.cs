using System;
using GameUpdateService.Models;
using GameUpdateService.Updaters.Lineage1.States;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    ///     L1 업데이트 상태 계전기(중계기) 클래스
    /// </summary>
    internal class L1RelaySubscriber : IL1Subscriber
    {
        /// <summary>
        ///     업데이트 상태 시작 이벤트
        /// </summary>
        private readonly Action<FileCountUpdateStarted> _OnStarted;

        /// <summary>
        ///     업데이트 상태 진행 이벤트
        /// </summary>
        private readonly Action<FileCountReporter> _OnProgress;

        /// <summary>
        /// Completion callback, which receives the final result of the phase.
        /// </summary>
        private readonly Action<L1UpdateResult> _OnCompleted;

        /// <summary>
        ///     <see cref="L1RelaySubscriber" />의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="onStarted">업데이트 상태 시작 이벤트</param>
        /// <param name="onProgress">업데이트 상태 진행 이벤트</param>
        public L1RelaySubscriber(Action<FileCountUpdateStarted> onStarted, Action<FileCountReporter> onProgress, Action<L1UpdateResult> onCompleted)
        {
            _OnStarted = onStarted;
            _OnProgress = onProgress;
            _OnCompleted = onCompleted;
        }

        /// <summary>
        ///     시작했을 때 호출 됩니다.
        /// </summary>
        /// <param name="started"></param>
        public void OnStarted(FileCountUpdateStarted started)
        {
            // The delegates are called without a null check. Each one passed to the constructor
            // must be non-null, or the call throws NullReferenceException.
            _OnStarted(started);
        }

        /// <summary>
        ///     진행 중일 때 호출 됩니다.
        /// </summary>
        /// <param name="reporter"></param>
        public void OnProgress(FileCountReporter reporter)
        {
            _OnProgress(reporter);
        }

        /// <summary>
        /// Called when the phase has finished. It passes the result through unchanged.
        /// </summary>
        public void OnCompleted(L1UpdateResult completed)
        {
            _OnCompleted(completed);
        }
    }
}

using System.Collections.Generic;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// Looks up the single subscriber registered for each update phase.
    /// </summary>
    internal class L1SubscribeProvider : IL1SubscribeProvider
    {
        /// <summary>
        /// L1 업데이트 상태 업데이트 핸들러 딕셔너리
        /// </summary>
        private readonly IDictionary<L1UpdatePhase, IL1Subscriber> _Subscribers;

        /// <summary>
        /// <see cref="L1SubscribeProvider"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="subscriber"></param>
        public L1SubscribeProvider(IDictionary<L1UpdatePhase, IL1Subscriber> subscriber)
        {
            _Subscribers = subscriber;
        }

        /// <summary>
        /// 상태 핸들러를 가져옵니다.
        /// </summary>
        /// <param name="phase"></param>
        /// <returns></returns>
        public IL1Subscriber GetSubscriber(L1UpdatePhase phase)
        {
            // The indexer throws KeyNotFoundException for a phase that has no subscriber. Every
            // phase that raises events needs an entry.
            return _Subscribers[phase];
        }
    }
}

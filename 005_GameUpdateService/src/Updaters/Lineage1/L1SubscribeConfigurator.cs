using System.Collections.Generic;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 업데이트 상태 업데이트 핸들러 구성 클래스
    /// </summary>
    internal class L1SubscribeConfigurator
    {
        /// <summary>
        ///     상태 핸들러 딕셔너리
        /// </summary>
        internal IDictionary<L1UpdatePhase, IL1Subscriber> Subscriber { get; } = new Dictionary<L1UpdatePhase, IL1Subscriber>();

        /// <summary>
        ///     상태 업데이트 핸들러를 추가합니다.
        /// </summary>
        /// <param name="phase"></param>
        /// <param name="subscriber"></param>
        public void AddStateHandler(L1UpdatePhase phase, IL1Subscriber subscriber)
        {
            // Registering a phase again replaces its earlier subscriber, so each phase has at most
            // one.
            if (Subscriber.ContainsKey(phase))
                Subscriber[phase] = subscriber;
            else
                Subscriber.Add(phase, subscriber);
        }

        /// <summary>
        /// L1 업데이트 상태 업데이트 핸들러 공급자를 초기화 합니다.
        /// </summary>
        /// <returns></returns>
        public IL1SubscribeProvider Build()
        {
            // The provider gets this same dictionary instance. Handlers added after Build are
            // visible to it too.
            return new L1SubscribeProvider(Subscriber);
        }
    }
}

using System;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// 지정된 간격마다 액션을 실행합니다.
    /// </summary>
    public class L1IntervalInvoker
    {
        /// <summary>
        /// <see cref="L1IntervalInvoker"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="current">현재 값</param>
        /// <param name="interval">간격</param>
        public L1IntervalInvoker(double current = 0d, double interval = 10d)
        {
            Current = current;
            Interval = interval;
        }

        /// <summary>
        /// 간격을 가져오거나 설정합니다.
        /// </summary>
        public double Interval { get; set; }

        /// <summary>
        /// 현재 값을 가져오거나 설정합니다.
        /// </summary>
        public double Current { get; set; }

        /// <summary>
        /// Runs the action at most once per call, and only when the passed value has reached
        /// Current. Current then moves forward one Interval. With the defaults 0 and 10, the action
        /// fires at 0, 10, 20 and so on, not on every call.
        /// </summary>
        public void Execute(double current, Action invokeAction)
        {
            if (Current <= current)
            {
                // Current is advanced before the action runs. If the action throws, the same
                // threshold is therefore not fired again.
                Current += Interval;
                // 지정된 간격마다 작업을 실행합니다.
                invokeAction();
            }
        }
    }
}

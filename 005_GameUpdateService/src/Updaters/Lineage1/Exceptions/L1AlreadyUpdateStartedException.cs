using System;

namespace GameUpdateService.Updaters.Lineage1.Exceptions
{
    /// <summary>
    /// L1 업데이터가 실행 중인 경우 발생합니다.
    /// </summary>
    public class L1AlreadyUpdateStartedException : Exception
    {
        /// <summary>
        /// <see cref="L1AlreadyUpdateStartedException"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="message"></param>
        public L1AlreadyUpdateStartedException(string message) : base(message)
        {
        }
    }
}

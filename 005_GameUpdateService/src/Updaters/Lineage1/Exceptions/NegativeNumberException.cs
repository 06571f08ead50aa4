using System;

namespace GameUpdateService.Updaters.Lineage1.Exceptions
{
    /// <summary>
    /// 음수인 경우 발생합니다.
    /// </summary>
    public class NegativeNumberException : Exception
    {
        /// <summary>
        /// <see cref="NegativeNumberException"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="message"></param>
        public NegativeNumberException(string message) : base(message)
        {
        }
    }
}

using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.Exceptions
{
    /// <summary>
    /// L1 업데이트 예외 클래스 (원본 에러 정보에 메시지가 존재하는 경우도 있지만 비어있는 경우도 있어 모든 정보를 포함합니다.)
    /// </summary>
    public class L1UpdateException : System.Exception
    {
        /// <summary>
        /// <see cref="L1UpdateException"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="level">예외 수준</param>
        /// <param name="code">예외 에러 코드</param>
        /// <param name="message">메시지</param>
        public L1UpdateException(ExceptionLevel level, ExceptionCode code, string message) : base(message)
        {
            Level = level;
            // L1ExceptionCode has a public setter, while Level cannot change after construction.
            L1ExceptionCode = code;
        }

        /// <summary>
        /// 예외 수준
        /// </summary>
        public ExceptionLevel Level { get; }

        /// <summary>
        /// 예외 에러 코드
        /// </summary>
        public ExceptionCode L1ExceptionCode { get; set; }
    }
}

using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 업데이트 결과 클래스
    /// </summary>
    internal class L1UpdateResult
    {
        /// <summary>
        /// <see cref="L1UpdateResult"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="exceptions"></param>
        public L1UpdateResult(L1ResultState result, [NotNull]IEnumerable<L1UpdateException> exceptions)
        {
            // Exceptions is required. An empty list means there were no errors.
            Exceptions = exceptions ?? throw new System.ArgumentNullException(nameof(exceptions));
            // Any exception at Error level forces the state to Error, whatever result was passed
            // in.
            State = HasErrors ? L1ResultState.Error : result;
        }

        /// <summary>
        /// 예외 목록
        /// </summary>
        public IEnumerable<L1UpdateException> Exceptions { get; }

        /// <summary>
        /// 결과
        /// </summary>
        public L1ResultState State { get; }

        /// <summary>
        /// 오류가 있는지 여부
        /// </summary>
        public bool HasErrors => Exceptions.Any(x => x.Level == ExceptionLevel.ERROR);
    }
}

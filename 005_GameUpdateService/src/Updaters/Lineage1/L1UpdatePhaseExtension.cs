using System;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 업데이트 단계 열거형 확장 클래스
    /// </summary>
    public static class L1UpdatePhaseExtension
    {
        /// <summary>
        ///     다음 단계 변경
        /// </summary>
        /// <param name="phase"></param>
        /// <returns></returns>
        public static L1UpdatePhase NextPhase(this L1UpdatePhase phase)
        {
            // Phases are treated as consecutive integers, and 3 is the last value allowed.
            // Advancing past it throws.
            var nextInt = (int)phase + 1;

            if (nextInt > 3)
                throw new InvalidOperationException($"지원하지 않는 L1UpdatePhase 타입입니다.");

            return (L1UpdatePhase)Enum.ToObject(typeof(L1UpdatePhase), nextInt);
        }
    }
}

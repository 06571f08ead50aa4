using System;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 업데이트 공급자 열거형 확장 클래스
    /// </summary>
    public static class L1UpdateProviderEnumExtension
    {
        /// <summary>
        /// 열거형 변환
        /// </summary>
        /// <typeparam name="TSourceEnum">소스 열거형</typeparam>
        /// <typeparam name="TEnum">타겟 열거형</typeparam>
        /// <param name="enumValue">열거값</param>
        /// <returns>타겟 열거값</returns>
        /// <exception cref="NotSupportedException"></exception>
        public static TEnum ConvertEnum<TSourceEnum, TEnum>(this TSourceEnum enumValue)
            where TSourceEnum : struct where TEnum : struct
        {
            // The conversion goes by member name, not numeric value. Both enums must share the
            // name of every value that can be passed.
            var enumName = enumValue.ToString();
            // Enum.TryParse also accepts numeric strings. A source value with no name, whose
            // ToString is a number, can still parse.
            if (Enum.TryParse<TEnum>(enumName, out var value) == false)
                throw new NotSupportedException($"{enumName}는 리니지1 업데이트 모듈에 정의되지 않은 열거형입니다.");

            return value;
        }
    }
}

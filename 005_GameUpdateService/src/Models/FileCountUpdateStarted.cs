namespace GameUpdateService.Models
{
    /// <summary>
    /// 파일 예상 개수 업데이트 시작 클래스
    /// </summary>
    public class FileCountUpdateStarted
    {
        /// <summary>
        /// <see cref="FileCountUpdateStarted"/>의 새 인스턴스를 초기화합니다
        /// </summary>
        /// <param name="itemCount">아이템 개수</param>
        public FileCountUpdateStarted(int itemCount)
        {
            // The expected total number of items at the start of a phase.
            ItemsCount = itemCount;
        }

        /// <summary>
        /// 파일 개수
        /// </summary>
        public int ItemsCount { get; }
    }
}

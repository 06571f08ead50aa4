namespace GameUpdateService.Models
{
    /// <summary>
    /// 파일 개수 결과 리포터 클래스
    /// </summary>
    public class FileCountReporter
    {
        /// <summary>
        /// 파일 개수
        /// </summary>
        public int ItemsCount { get; internal set; }

        /// <summary>
        /// 현재 파일의 인덱스
        /// </summary>
        public int Current { get; internal set; }

        /// <summary>
        /// 진행률(백분율)
        /// </summary>
        public double Percent
        {
            get
            {
                // Guards against division by zero. When nothing is expected, progress reads 0.
                if (ItemsCount == 0)
                    return 0;
                // A value between 0 and 100. For example, 3 of 12 gives 25.
                return ((double)Current / ItemsCount) * 100.0;
            }
        }
    }
}

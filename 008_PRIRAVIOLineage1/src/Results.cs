/*
 * Plain data types and callback delegates that the provider hands to its caller for progress,
 * completion, results and pre-download counts. ProgressInfo values are read-only once built. In
 * the download path they carry bytes received and file size for the current file, then finished
 * and total file counts, with the file name as the message.
 */
namespace PRIRAVIO.Lineage1
{
    public class ProgressInfo
    {
        public int currentOrderInCurrentItem { get; }
        public int totalOrderInCurrentItem { get; }
        public int currentOrderInTotalItems { get; }
        public int totalOrderInTotalItems { get; }
        public string message { get; }

        public ProgressInfo(int _currentOrderInCurrentItem, int _totalOrderInCurrentItem, int _currentOrderInTotalItems, int _totalOrderInTotalItems, string _message)
        {
            currentOrderInCurrentItem = _currentOrderInCurrentItem;
            totalOrderInCurrentItem = _totalOrderInCurrentItem;
            currentOrderInTotalItems = _currentOrderInTotalItems;
            totalOrderInTotalItems = _totalOrderInTotalItems;
            message = _message;
        }
    }

    public class FinishInfo
    {
        /// <summary>
        /// INVALID is 0, the enum's default value.
        /// </summary>
        public enum FinishState { INVALID=0, DONE, HALT, CANCELED }
        public FinishState state { get; }

        public FinishInfo(FinishState _state)
        {
            state = _state;
        }
    }

    /**
     * 다운로드 전 다운로드 대상 파일의 개수와 패킹 대상 파일의 개수를 알 수 있도록 저장하는 객체
     */
    public class LineageUpdateOverview
    {
        /// <summary>
        /// Filled by GetUpdateOverview with main plus resource download files; the packing count
        /// combines server-reported pack files with the packing module's count.
        /// </summary>
        public int DownloadFileCount { get; set; }
        public int PackingFileCount { get; set; }
    }

    public class LineageRecoveryOverview
    {
        public int RecoveryFileCount { get; set; }
    }

    public partial class L1UpdateProvider
    {
        public delegate void StatusProgress(ProgressInfo progressInfo);

        public delegate void FinishInfoCallback(FinishInfo info);

        public delegate void ResultInfoCallback(ResultInfo info);
    }

}

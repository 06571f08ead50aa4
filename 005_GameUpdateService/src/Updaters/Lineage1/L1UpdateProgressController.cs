using System;
using System.Threading;
using System.Threading.Tasks;
using GameUpdateService.Updaters.Lineage1.Exceptions;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 업데이트 진행률을 관리하는 클래스
    /// </summary>
    internal class L1UpdateProgressController : IL1ProgressController
    {
        /// <summary>
        /// 새로고침 간격
        /// </summary>
        public const int RefreshInterval = 500;

        /// <summary>
        /// 새로고침 간격을 나타내는 시간 간격
        /// </summary>
        public static readonly TimeSpan IntervalTimeSpan = TimeSpan.FromMilliseconds(RefreshInterval);

        /// <summary>
        /// 업데이트 개수
        /// </summary>
        private int _UpdateCount;

        /// <summary>
        /// 마지막 수정 시간
        /// </summary>
        private DateTime _LastModifiedTime = DateTime.MinValue;

        /// <summary>
        /// A semaphore of one lets only one caller through HasUpdate's refresh and check at a time.
        /// </summary>
        private readonly SemaphoreSlim _LockSlim = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// <see cref="L1UpdateProgressController"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="updateProvider">L1 업데이트 업데이트 공급자</param>
        public L1UpdateProgressController(PRIRAVIO.Lineage1.L1UpdateProvider updateProvider)
        {
            UpdateProvider = updateProvider;

            // The value -1 marks the count as not yet fetched. The UpdateCount setter itself never
            // accepts a negative value.
            _UpdateCount = -1;
        }

        /// <summary>
        /// L1 업데이트 업데이트 공급자
        /// </summary>
        public PRIRAVIO.Lineage1.L1UpdateProvider UpdateProvider { get; }

        /// <summary>
        /// 남은 개수
        /// </summary>
        private int RemainCount
        {
            set
            {
                // In continuous mode, progress is the original count minus the freshly fetched
                // remaining count. For example, 10 originally and 4 remaining give a progress of
                // 6.
                var remainItemsCount = _UpdateCount - value;

                // This throws when more files remain now than were originally counted.
                if (remainItemsCount < 0)
                    throw new NegativeNumberException("남은 개수가 음수일 수 없습니다.");

                ProgressCount = remainItemsCount;
            }
        }

        /// <summary>
        /// 진행률 개수
        /// </summary>
        public int ProgressCount { get; private set; }

        /// <summary>
        /// 진행률 퍼센트
        /// </summary>
        public float ProgressPercent => (float)ProgressCount / UpdateCount * 100;

        /// <summary>
        /// 업데이트 개수
        /// </summary>
        public int UpdateCount
        {
            get => _UpdateCount;
            private set
            {
                if (value < 0)
                    throw new NegativeNumberException($"업데이트 가능 개수가 음수일 수 없습니다. 값: {value}");

                // In continuous mode the original count is kept, and only the progress is derived
                // from the new value.
                if (IsContinuous)
                {
                    RemainCount = value;
                    return;
                }

                _UpdateCount = value;
                // A new count in non-continuous mode restarts progress at 0. Reset also turns
                // continuous mode off.
                Reset();
            }
        }

        /// <summary>
        /// 연속 여부를 가져오거나 설정합니다.
        /// </summary>
        public bool IsContinuous { get; set; }

        /// <summary>
        /// 업데이트 여부를 확인합니다.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HasUpdate()
        {
            try
            {
                await _LockSlim.WaitAsync();
                // Provider queries are throttled to once per RefreshInterval, which is 500 ms.
                // Calls inside that window reuse the last count.
                if (DateTime.Now - _LastModifiedTime > IntervalTimeSpan)
                {
                    _LastModifiedTime = DateTime.Now;
                    await Refresh();
                }

                // This is false while the count is unfetched (-1) or zero, and also once progress
                // has caught up with the count.
                return UpdateCount > 0 && UpdateCount != ProgressCount;
            }
            finally
            {
                _LockSlim.Release();
            }
        }

        /// <summary>
        /// 업데이트 파일 가능 개수를 갱신합니다.
        /// </summary>
        public async Task Refresh()
        {
            UpdateCount = await GetUpdateCount();
        }

        /// <summary>
        /// 진행률을 증가시킵니다.
        /// </summary>
        public void MoveNext()
        {
            // Progress is capped at UpdateCount. Extra calls after that are ignored.
            if (UpdateCount < (ProgressCount + 1))
                return;

            ProgressCount += 1;
        }

        /// <summary>
        /// 진행률을 초기화합니다.
        /// </summary>
        public void Reset()
        {
            ProgressCount = 0;
            IsContinuous = false;
        }

        /// <summary>
        /// 업데이트 파일 가능 개수를 가져옵니다.
        /// </summary>
        /// <returns></returns>
        protected virtual Task<int> GetUpdateCount()
        {
            return Task.Run(() =>
            {
                var overview = UpdateProvider.GetUpdateOverview();

                // The update count is the number of files to download plus the number to pack.
                return overview.DownloadFileCount + overview.PackingFileCount;
            });
        }
    }
}

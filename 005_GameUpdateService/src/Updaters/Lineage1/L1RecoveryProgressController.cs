using System.Threading.Tasks;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// L1 복구 진행률을 관리하는 클래스
    /// </summary>
    internal class L1RecoveryProgressController : L1UpdateProgressController
    {
        /// <summary>
        /// <see cref="L1RecoveryProgressController"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="updateProvider">L1 업데이트 업데이트 공급자</param>
        public L1RecoveryProgressController(PRIRAVIO.Lineage1.L1UpdateProvider updateProvider) : base(updateProvider)
        {
        }

        /// <summary>
        /// 복구 파일 가능 개수를 가져옵니다.
        /// </summary>
        /// <returns></returns>
        protected override Task<int> GetUpdateCount()
        {
            // The provider call runs on a thread-pool thread so callers can await it. In recovery
            // mode the count is the recoverable file count instead of the download-plus-packing
            // count.
            return Task.Run(() => UpdateProvider.GetRecoveryOverview().RecoveryFileCount);
        }
    }
}

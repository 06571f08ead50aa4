using System;
using System.Collections.Generic;
using System.Linq;
using GameUpdateService.Models;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.States
{
    /// <summary>
    /// Shared logic for provider-driven phases. It turns progress into one start event plus
    /// progress events, and at the end it builds the result and moves on.
    /// </summary>
    internal abstract class L1FileUpdateStateBase : L1UpdateStateBase
    {
        private int _PrevitemIndex = -1;

        private bool _Started;

        /// <summary>
        /// <see cref="L1FileUpdateStateBase"/>의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="updateManager"></param>
        protected L1FileUpdateStateBase(L1UpdateManager updateManager) : base(updateManager)
        {
        }

        /// <summary>
        /// 업데이트 단계를 나타냅니다.
        /// </summary>
        public abstract override L1UpdatePhase Phase { get; }

        /// <summary>
        /// 업데이트 중인지 여부를 확인합니다.
        /// </summary>
        public abstract override bool IsUpdating { get; }

        /// <summary>
        /// 마지막 업데이트 결과 <see cref="L1UpdateResult"/>
        /// </summary>
        public L1UpdateResult LastResult { get; private set; }

        /// <summary>
        /// Always moves on using the result stored by the last OnCompleted.
        /// </summary>
        public override void TransitionState()
        {
            TransitionWithResult(LastResult);
        }

        /// <summary>
        /// 업데이트 중인 상태일 때 호출 됩니다.
        /// </summary>
        /// <param name="result"><see cref="L1UpdateResult"/></param>
        protected abstract void TransitionWithResult(L1UpdateResult result);

        protected abstract override void ProcessStart();

        protected override void PrepareStart()
        {
            // The result callback is registered before ProcessStart starts the work.
            UpdateManager.Updater.SetResultInfoCallback(OnCompleted);
        }

        /// <summary>
        /// 업데이트 중일 때 호출 됩니다.
        /// </summary>
        /// <param name="info"></param>
        protected virtual void OnUpdating(ProgressInfo info)
        {
            // 이전 아이템 번호와 값이 같은 경우 업데이트 하지 않습니다.
            if (_PrevitemIndex == info.currentOrderInTotalItems)
                return;

            // 업데이트 처리는 현재 아이템을 기준으로 한 번만 처리되어야 합니다.
            // ex) 1.txt             2.txt -> update FileAB2.zip -> 2.txt 1.txt -> update FileAB2.zip -> 2.txt 업데이트 횟수는 4가 아니고 2 여야 한다.
            _PrevitemIndex = info.currentOrderInTotalItems;

            // The first new item index raises only Started, with the total. Later indexes raise
            // Progress.
            if (_Started == false)
            {
                _Started = true;
                OnStarted(new FileCountUpdateStarted(info.totalOrderInTotalItems));
                return;
            }

            OnProgress(new FileCountReporter
            {
                Current = info.currentOrderInTotalItems,
                ItemsCount = info.totalOrderInTotalItems
            });
        }

        /// <summary>
        /// 업데이트가 모듈에서 끝났을 때 호출 됩니다.
        /// </summary>
        /// <param name="info"><see cref="ResultInfo"/></param>
        protected virtual void OnCompleted(ResultInfo info)
        {
            // 종료 정보 모듈에서는 소유하지 않는 값에 대한 처리
            if (info.GetErrors() is null)
            {
                // 팩킹 이전 단계에서 취소가 일어나는 경우 발생합니다.
                LastResult = new L1UpdateResult(L1ResultState.Canceled, new List<L1UpdateException>());
            }
            else
            {
                // The state comes from the FinishInfo that the provider last reported. It stays
                // INVALID, and so maps to Error, if that callback never ran.
                var resultState = ConvertResult(LastUpdateModuleState);

                var exceptions = info.GetErrors().OfType<ExceptionInfo>()
                    .Select(x => new L1UpdateException(x.GetLevel(), x.GetCode(), x.GetMessage()));

                // The exception sequence is a deferred query. It calls GetErrors again each time
                // it is enumerated.
                LastResult = new L1UpdateResult(resultState, exceptions);
            }

            // Listeners hear about this phase's completion before the next state starts.
            base.OnCompleted(LastResult);
            TransitionState();
        }

        /// <summary>
        /// 모듈 상태를 결과 상태로 변경합니다.
        /// </summary>
        /// <param name="finishInfo"></param>
        /// <returns></returns>
        private static L1ResultState ConvertResult(FinishInfo finishInfo)
        {
            L1ResultState resultState;

            switch (finishInfo.state)
            {
                case FinishInfo.FinishState.CANCELED:
                    resultState = L1ResultState.Canceled;
                    break;
                case FinishInfo.FinishState.HALT:
                    resultState = L1ResultState.Error;
                    break;
                // Reaching the end still in INVALID (no finish reported) counts as an error.
                case FinishInfo.FinishState.INVALID:
                    resultState = L1ResultState.Error;
                    break;
                case FinishInfo.FinishState.DONE:
                    resultState = L1ResultState.Completed;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return resultState;
        }
    }
}

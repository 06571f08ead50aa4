/*
 * Decides whether the current user may act on a game by fetching the game's details and checking
 * the user's role in it. With no role list, only the Member role passes; otherwise
 * GameMyRoleValidator compares the role to the list. On failure a notice dialog shows the
 * configured message and the result is false.
 */
using Fenberia.Controls;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElneRex.Validator
{
    /// <summary>
    /// 게임가입, 권한검사 validator 
    /// </summary>
    public class GameOperationRoleValidator : IGameOperationValidator
    {
        private readonly string _message;
        private readonly IEnumerable<Fenberia.Data.Enums.MyRoles> _roles;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="message">검사 실패 시 출력할 메세지</param>
        /// <param name="roles">검사할 권한 목록 없을 시 멤버 체크</param>
        public GameOperationRoleValidator(string message, IEnumerable<Fenberia.Data.Enums.MyRoles> roles = null)
        {
            _message = message;
            _roles = roles;
        }

        /// <summary>
        /// IValidator 구현
        /// </summary>
        /// <param name="needCssCheck">CSS 점검 체크 필요여부</param>
        public async Task<bool> Validate(bool needCssCheck, string gameId)
        {
            try
            {
                GaLogger.Print("GameOperationRoleValidator - gameId : {0}", gameId);
                var detail = await new FenberiaClients().GetGameDetail(Definitions.Language, gameId);

                // A null role list, the constructor default, means the plain membership check.
                if (_roles == null)
                {
                    if (detail.MyGameRole == Fenberia.Data.Enums.MyRoles.Member)
                    {
                        return true;
                    }
                }
                else
                {
                    var validator = new Fenberia.Data.Validator.GameMyRoleValidator();
                    bool isDone = validator.Validate(detail.MyGameRole, _roles);
                    if (isDone)
                    {
                        return true;
                    }
                }

                // Reached whenever the role check did not pass; the button chosen does not change
                // the result, since both paths end in false.
                var result = await DialogForm.ShowAsync
                (
                    Definitions.Language["STRID_QuavaVel_Deco_FullClient01_1"]
                  , _message
                  , DialogForm.DialogType.Notice
                  , DialogForm.BtnType.WarningOK
                  , DialogForm.BtnType.WarningCancel
                );

                if (result == ConfirmWindowResult.BtnLeft)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A failed detail fetch or dialog error is only logged, so the caller sees false,
                // the same as a denied role.
                GaLogger.Print("{0}", e.Message);
            }

            return false;
        }
    }
}

/*
 * Validates a login by passing either a login name and password or an authentication token with a
 * provider code to the supplied ApiGate. Both methods queue the gate call in a task list, await
 * the tasks in order and keep the latest result. They stop at the first success and return that
 * success, otherwise the last result awaited.
 */
using Core;
using Fenberia.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElneRex
{
    /// <summary>
    /// アカウント検証クラス
    /// </summary>
    public class NCSAccountValidator : AccountValidator
    {
        /// <summary>
        /// インスタンスを生成
        /// </summary>
        public NCSAccountValidator()
        {

        }

        /// <summary>
        /// IDとパスワードで認証試行する
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="apiGate"></param>
        /// <returns></returns>
        public async override Task<ValidateResult> ValidateLoginAccount(string loginName, string password, ApiGate apiGate)
        {
            // This starting value is returned only if the list holds no task.
            ValidateResult result = ValidationHolder.Validation;

            // 認証枠を設ける。
            List<Task<ValidateResult>> limitTask = new List<Task<ValidateResult>>();
            // Calling the gate here starts the check, and the loop below only awaits it.
            limitTask.Add(apiGate.ValidateLoginAccount(loginName, password));

            foreach (var item in limitTask)
            {
                // A faulted task rethrows here, so its exception leaves the method instead of
                // becoming a result.
                var validateResult = await item;
                result = validateResult;
                if (validateResult.Status == ValidateResultStatus.Success)
                {
                    // A success ends the loop, so later tasks are not awaited and the success is
                    // returned.
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// トークンで認証試行する
        /// </summary>
        /// <param name="authnToken"></param>
        /// <param name="providerCode"></param>
        /// <param name="apiGate"></param>
        /// <returns></returns>
        public async override Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode, ApiGate apiGate)
        {
            // As in the password path, this value survives only if no task is queued.
            ValidateResult result = ValidationHolder.Validation;

            // 認証枠を設ける。
            List<Task<ValidateResult>> limitTask = new List<Task<ValidateResult>>();
            // The token and provider code go to the gate unchanged.
            limitTask.Add(apiGate.ValidateTokenLoginAccount(authnToken, providerCode));

            foreach (var item in limitTask)
            {
                var validateResult = await item;
                result = validateResult;
                if (validateResult.Status == ValidateResultStatus.Success)
                {
                    break;
                }
            }

            // With the single queued task, this is the gate's result, whether it succeeded or
            // failed.
            return result;
        }
    }
}

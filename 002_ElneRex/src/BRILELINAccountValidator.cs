/*
 * Checks a login name and password, or an authentication token with a provider code, by passing
 * them to ApiGate and returning its ValidateResult. Both methods await their queued checks in
 * order, return the first success at once, and otherwise return the last failure.
 */
using Core;
using Fenberia.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElneRex
{
    /// <summary>账号信息验证类</summary>
    public class BRILELINAccountValidator : AccountValidator
    {
        public override async Task<ValidateResult> ValidateLoginAccount(string loginName, string password, ApiGate apiGate)
        {
            // Returned only when the list holds no task; with the single check added below it is
            // always replaced.
            var final = ValidateResult.Default;

            var tasks = new List<Task<ValidateResult>>();

            tasks.Add(apiGate.VaildateAccountInformation(loginName, password));

            foreach (var task in tasks)
            {
                var valid = await task;

                // Status is cast to the enum before comparing; any value other than Succeed counts
                // as a failure.
                if ((ValidateResultStatus)valid.Status == ValidateResultStatus.Succeed)
                {
                    return valid;
                }
                else
                {
                    // Each failure replaces the previous one, so the caller sees the last failed
                    // check.
                    final = valid;
                }
            }

            return final;
        }

        public override async Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode, ApiGate apiGate)
        {
            var final = ValidateResult.Default;

            var tasks = new List<Task<ValidateResult>>();

            // The token path mirrors the password path: one check, awaited and judged the same
            // way.
            tasks.Add(apiGate.VaildateAccountToken(authnToken, providerCode));

            foreach (var task in tasks)
            {
                var valid = await task;

                if ((ValidateResultStatus)valid.Status == ValidateResultStatus.Succeed)
                {
                    return valid;
                }
                else
                {
                    final = valid;
                }
            }

            return final;
        }
    }
}

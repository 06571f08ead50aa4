/*
 * Validates logins by delegating to the API gateway, either with a login name and password or with
 * an authentication token and provider code. Each method collects validation tasks in a list and
 * awaits them in order. It returns the first successful result, or else the last result awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using Fenberia.Infrastructure;

namespace ElneRex
{
    public class NCTAccountValidator : AccountValidator
    {
        public override async Task<ValidateResult> ValidateLoginAccount(string loginName, string password, ApiGate apiGate)
        {
            // Starting from the failed result means an empty task list still returns a failure.
            var validateResult = ValidateResult.FailedResult;
            var validateTasks = new List<Task<ValidateResult>>();

            validateTasks.Add(apiGate.ValidatePassportAsync(loginName, password));
            foreach (var task in validateTasks)
            {
                validateResult = await task;
                if (validateResult.Status == ValidateResultStatus.Success)
                    break;
            }
            return validateResult;
        }

        public override async Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode, ApiGate apiGate)
        {
            var validateResult = ValidateResult.FailedResult;
            var validateTasks = new List<Task<ValidateResult>>();

            validateTasks.Add(apiGate.ValidateGameTokenAsync(authnToken, providerCode));
            foreach (var task in validateTasks)
            {
                validateResult = await task;
                if (validateResult.Status == ValidateResultStatus.Success)
                    break;
            }
            return validateResult;
        }
    }
}

/*
 * Defines an abstract validator for password logins and token logins that both hand their
 * credentials to an ApiGate, and one concrete subclass. For each login kind the subclass starts
 * the gate's net-cafe authentication call, then returns the first Ok result or else the last
 * failed one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Core;
namespace ElneRex
{
    public abstract class AccountValidator 
	{
		public abstract Task<ValidateResult> ValidateLoginAccount(string loginName, string password, ApiGate apiGate);

		public abstract Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode, ApiGate apiGate);
    }

	public class WELNERIOAccountValidator : AccountValidator
    {
        #region Implement Methods

		public async override Task<ValidateResult> ValidateLoginAccount(string loginName, string password, ApiGate apiGate)
		{
			// Fallback result, returned unchanged only if the task list is empty; with the single
			// task added below it is always replaced.
			var result = ValidationHolder.Validation;

			var tasks = new List<Task<ValidateResult>>();
			// The gate call starts when it is added here, so any further tasks added would run
			// concurrently and only be awaited in list order.
			tasks.Add(apiGate.AuthenticateNetCafe(loginName, password));

			foreach (var task in tasks)
			{
				var validateResult = await task;
				if (validateResult.Status == ValidateResultStatus.Ok)
				{
					return validateResult;
				}
				// Keeps the latest non-Ok result, so a run with no success reports the last
				// failure rather than the first.
				result = validateResult;
			}
			
			return result;
		}

		public async override Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode, ApiGate apiGate)
		{
			var result = ValidationHolder.Validation;

			var tasks = new List<Task<ValidateResult>>();
			tasks.Add(apiGate.AuthenticateTokenNetCafe(authnToken, providerCode));

			foreach (var task in tasks)
			{
				var validateResult = await task;
				if (validateResult.Status == ValidateResultStatus.Ok)
				{
					return validateResult;
				}
				result = validateResult;
			}

			return result;
		}

        #endregion
	}
}

using Fenberia.Data;
using Fenberia.Data.Models.NPData;

namespace Core
{
    /// <summary>
    /// Proxies of a sign-in validation result's parts and of the empty error.
    /// </summary>
    internal sealed class ErrorHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: "no error".
        /// </summary>
        internal static ErrorResult Error;
    }

    internal sealed class ValidationStatusReader
    {
        internal static ValidateResultStatus Get(ValidateResult result)
        {
            return result.Status;
        }
    }

    internal sealed class ValidationErrorReader
    {
        internal static ErrorResult Get(ValidateResult result)
        {
            return result.ErrorResult;
        }
    }

    internal sealed class ValidationLoginResultReader
    {
        internal static LoginResult Get(ValidateResult result)
        {
            return result.LoginResult;
        }
    }
}

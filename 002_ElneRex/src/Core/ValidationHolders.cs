using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using NP.Sdk.Core;

namespace Core
{
    /// <summary>
    /// Proxies of a sign-in validation result's parts.
    /// </summary>
    internal sealed class ValidationHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: the result when no check ran.
        /// </summary>
        internal static ValidateResult Validation;
    }

    internal sealed class ErrorHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: "no error".
        /// </summary>
        internal static NPResponse Error;
    }

    internal sealed class InstanceHolder128
    {
        internal static ValidateResultStatus Get(ValidateResult result)
        {
            return result.Status;
        }
    }

    internal sealed class Lanterner
    {
        internal static NPResponse Get(ValidateResult result)
        {
            return result.Error;
        }
    }

    internal sealed class Sluicer
    {
        internal static LoginResult Get(ValidateResult result)
        {
            return result.LoginResult;
        }
    }
}

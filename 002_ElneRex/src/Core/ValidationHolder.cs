using Fenberia.Data;

namespace Core
{
    /// <summary>
    /// Proxies of the sign-in state kept by LauncherServiceLocator and of validation results.
    /// </summary>
    internal sealed class ValidationHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: the result when no check ran.
        /// </summary>
        internal static ValidateResult Validation;
    }
}

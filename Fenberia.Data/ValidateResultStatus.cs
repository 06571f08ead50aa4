namespace Fenberia.Data
{
    /// <summary>
    /// Outcome of an account validation. The default value is "not validated"; every name
    /// callers use for a passed validation stands for the same value.
    /// </summary>
    public enum ValidateResultStatus
    {
        None,
        Ok,
        Success = Ok,
        Succeed = Ok,
        Succeeded = Ok,
        Failed
    }
}

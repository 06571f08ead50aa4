namespace Fenberia.Data
{
    public enum ValidateResultType
    {
        None,
        Canceled
    }
}

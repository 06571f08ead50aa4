namespace Fenberia.Data.Enums
{
    /// <summary>Errors the launcher shows in its alert prompt.</summary>
    public enum CysaNoError
    {
        None,
        UnknownError
    }
}

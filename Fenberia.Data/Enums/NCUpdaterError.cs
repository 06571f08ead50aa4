namespace Fenberia.Data.Enums
{
    public enum NCUpdaterError
    {
        None
    }
}

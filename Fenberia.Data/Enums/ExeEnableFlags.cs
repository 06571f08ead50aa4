namespace Fenberia.Data.Enums
{
    public enum ExeEnableFlags
    {
        None
    }
}

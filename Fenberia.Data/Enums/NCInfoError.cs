namespace Fenberia.Data.Enums
{
    public enum NCInfoError
    {
        None
    }
}

namespace Fenberia.Data
{
    public enum ErrorType
    {
        Argument,
        Game,
        GameUpdateError
    }
}

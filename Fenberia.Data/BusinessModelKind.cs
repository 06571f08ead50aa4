namespace Fenberia.Data
{
    public enum BusinessModelKind
    {
        Free
    }
}

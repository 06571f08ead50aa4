namespace Fenberia.Data
{
    public enum GameGroupFilter
    {
        All
    }
}

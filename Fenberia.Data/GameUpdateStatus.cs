namespace Fenberia.Data
{
    public enum GameUpdateStatus
    {
        Install,
        Update,
        Latest,
        Standby
    }
}

namespace Fenberia.Data.Enums
{
    public enum SetupFileDownloaderError
    {
        None
    }
}

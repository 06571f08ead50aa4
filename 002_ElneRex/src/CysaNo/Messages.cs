namespace CysaNo.Common
{
    /// <summary>
    /// Fixed texts of the launcher's test dialogs (not translated).
    /// </summary>
    public static class Messages
    {
        public const string SucceededText = "Succeeded.";
    }
}

namespace ElneRex.Common
{
    /// <summary>
    /// Asks the listener to open an address (e.g. the second-factor setup page).
    /// </summary>
    public class OpenUrlMessage
    {
        public string Url { get; set; }
    }
}

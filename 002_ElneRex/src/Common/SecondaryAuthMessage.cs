namespace ElneRex.Common
{
    /// <summary>
    /// Asks the second-factor view to do <see cref="Action"/> (e.g. come above an opened page).
    /// </summary>
    public class SecondaryAuthMessage
    {
        public SecondaryAuthAction Action { get; set; }
    }
}

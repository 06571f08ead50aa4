namespace ElneRex.Messaging
{
    /// <summary>
    /// Messages about a launcher window's view; WindowCollapse asks to collapse (close) it.
    /// </summary>
    public enum WinViewType
    {
        WindowCollapse
    }
}

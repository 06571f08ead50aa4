namespace ElneRex.Messaging
{
    /// <summary>Requests the main window sends to the launcher's parts.</summary>
    public enum NCMessages
    {
        /// <summary>The game's own components (agent, streamer) are asked to close.</summary>
        PleaseCloseProductComponent
    }
}

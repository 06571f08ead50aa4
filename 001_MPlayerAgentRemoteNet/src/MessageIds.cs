/*
 * Numeric message ids exchanged with the agent; the numbers, not the names, appear in the JSON.
 */
namespace MPlayerAgentRemoteNet
{
    public enum MessageIds
    {
        None = 0,
        Debug = 1,

        CommandUpdateGameStatus = 101,
        CommandQuitAgent = 201,

        NotifyStreamingStart = 301,
        NotifyStreamingStop = 302,
        NotifyError = 401,
        NotifyStartGameRequest = 501,
        CommandStartGameResponse = 502
    }
}

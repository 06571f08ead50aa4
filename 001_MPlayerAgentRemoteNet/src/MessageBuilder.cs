/*
 * Builds the JSON text of each outgoing message by wrapping a MessageIds value and an optional
 * payload in a RemoteMessage and serializing it. Commands without a payload go through the
 * single-argument overload, which passes null data.
 */
using System.Collections.Generic;

namespace MPlayerAgentRemoteNet
{
    public static class MessageBuilder
    {
        public static string BuildCommandQuitAgentMessage()
        {
            return BuildMessage(MessageIds.CommandQuitAgent);
        }

        public static string BuildCommandStartGame(StartGame startGameResponse)
        {
            return BuildMessage(MessageIds.CommandStartGameResponse, startGameResponse);
        }

        public static string BuildDebugMessage(string debugMessage)
        {
            return BuildMessage(MessageIds.Debug, debugMessage);
        }

        public static string BuildCommandUpdateGameStatusMessage(List<GameMeta> runningGames)
        {
            return BuildMessage(MessageIds.CommandUpdateGameStatus, runningGames);
        }

        private static string BuildMessage(MessageIds id, object data)
        {
            var packet = new RemoteMessage
            {
                Id = id,
                Data = data
            };

            return packet.ToString();
        }

        /// <summary>
        /// For example, CommandQuitAgent yields {"id":201,"data":null} under default serializer
        /// settings, which keep null values and write enums as numbers.
        /// </summary>
        private static string BuildMessage(MessageIds id)
        {
            return BuildMessage(id, null);
        }
    }
}

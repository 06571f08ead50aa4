/*
 * Builds an exception whose message describes the game an IGameUpdater is working on, optionally
 * followed by caller details, and keeps any outer exception as the inner exception.
 */
using System;
using Fenberia.Data;

namespace GameUpdateService.Exceptions
{
    /// <summary>
    /// IGameUpdater 예외 정의
    /// </summary>
    public class GameUpdaterException : Exception
    {
        /// <summary>
        /// GameUpdaterException 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="updater">Updater 클래스</param>
        /// <param name="exception">외부 예외</param>
        /// <param name="details">상세 정보</param>
        public GameUpdaterException(IGameUpdater updater, Exception exception = null, string details = null)
            : base(GetExceptionMessage(updater, details), exception)
        {
        }

        private static string GetExceptionMessage(IGameUpdater updater, string details)
        {
            var gameMessage = GetGameMessage(updater);

            // Details are appended after one space, after the game text; null or empty details
            // leave the game text as it is.
            return string.IsNullOrEmpty(details) == false ? $"{gameMessage} {details}" : gameMessage;
        }

        private static string GetGameMessage(IGameUpdater updater)
        {
            var game = updater.Game;

            // With no game, the game text is empty, so the message is empty or consists only of
            // the details.
            return game == null ? string.Empty : $@"GameId: {game.GameId} InstalledPath {game.InstallPath} Version {game.GlobalVersion}";
        }
    }
}

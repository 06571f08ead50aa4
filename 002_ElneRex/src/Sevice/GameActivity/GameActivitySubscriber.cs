/*
 * Logs activity for tracked games by hooking the events of each game's updater. AddSubjects and
 * RemoveSubjects attach and detach the two handlers as games enter and leave the tracked list.
 * Status changes are checked against every configured specification and logged under the action
 * name of each one that matches. Updater errors are logged with the game's name.
 */
namespace ElneRex.Sevice.GameActivity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fenberia.Data;
    using Fenberia.Data.Annotations;
    using Fenberia.Data.Models;

    public class GameActivitySubscriber
    {
        private readonly List<Game> games;
        private readonly IEnumerable<GameActivitySpecification> specifications;
        private readonly IGameActivityLogger logger;

        public GameActivitySubscriber(IGameAcitivityConfiguration configuration)
        {
            this.specifications = configuration.Specifications;
            this.games = new List<Game>();
            this.logger = configuration.Logger;
        }

        /// <summary>
        /// アクティビティ情報をトラッキングしているゲーム情報の一覧を取得します。
        /// </summary>
        public IEnumerable<Game> Subjects => this.games;

        public IGameActivityLogger Logger => this.logger;

        /// <summary>
        /// アクティビティ情報をトラッキングするゲーム情報を追加します。
        /// </summary>
        /// <param name="games">ゲーム情報</param>
        public void AddSubjects([NotNull] IEnumerable<Game> games)
        {
            if (null == games)
            {
                throw new ArgumentNullException(nameof(games));
            }

            // 新規追加ゲーム情報に対するイベントを登録します
            // 登録済みのゲーム情報は無視します
            foreach (Game game in games.Except(this.Subjects))
            {
                // Except skips games that are already tracked and also drops repeats within the
                // argument, so a game listed twice is hooked only once. Matching uses Game's
                // equality.
                game.Updater.StatusChanged += this.Game_StatusChanged;
                game.Updater.ErrorOccurred += this.Game_ErrorOccurred;
                this.games.Add(game);
            }
        }

        /// <summary>
        /// アクティビティ情報のトラッキングを解除するゲーム情報を削除します。
        /// </summary>
        /// <param name="games">ゲーム情報</param>
        public void RemoveSubjects([NotNull] IEnumerable<Game> games)
        {
            if (null == games)
            {
                throw new ArgumentNullException(nameof(games));
            }

            // Every tracked game found in the argument is removed and has its handlers detached in
            // the same pass. The argument is searched once per tracked game, and games that are
            // not tracked are ignored.
            this.games.RemoveAll(d =>
            {
                if (!games.Contains(d))
                {
                    return false;
                }

                // 削除ゲーム情報に対するイベントを解除します
                d.Updater.StatusChanged -= this.Game_StatusChanged;
                d.Updater.ErrorOccurred -= this.Game_ErrorOccurred;
                return true;
            });
        }

        private void Game_ErrorOccurred(object sender, ErrorData e)
        {
            // The sender is cast to the game's updater, and its Game supplies the name for the log
            // entry.
            IGameUpdater game = (IGameUpdater)sender;
            this.logger.ErrorLog(e.Message, game.Game.Name, null);
        }

        private void Game_StatusChanged(object sender, StatusChangedArgs e)
        {
            foreach (var specification in this.specifications)
            {
                // Specifications are not exclusive: if two conditions match, the same change is
                // logged twice, and if none match, nothing is logged.
                if (specification.Condition(e))
                {
                    this.logger.Log(specification.ActionName, e.ActivityId, e.Game.GameId, e.Properties);
                }
            }
        }
    }
}

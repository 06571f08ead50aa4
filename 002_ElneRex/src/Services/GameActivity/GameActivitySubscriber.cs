using Fenberia.Data;
using JetBrains.Annotations;
using Fenberia.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRex.Services.GameActivity
{
    /// <summary>
    /// Keeps status and error handlers attached to each tracked game's updater and routes them to
    /// the configured activity specifications and logger.
    /// </summary>
    public class GameActivitySubscriber
    {
        #region Private Variables

        /// <summary>
        /// Read once at construction, so specifications added to the configuration later are not
        /// seen.
        /// </summary>
        private readonly IEnumerable<GameActivitySpecification> subProcessSpecifications;
        private readonly List<Fenberia.Data.Game> games; //For adding subjects
        private readonly IGameActivityLogger logger; //Summary to Log for activities

        #endregion

        #region Constructors

        public GameActivitySubscriber(IGameAcitivityConfiguration configuration)
        {
            subProcessSpecifications = configuration.Specifications;
            games = new List<Fenberia.Data.Game>();
            logger = configuration.Logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Exposes the live list, so callers see games added or removed afterwards.
        /// </summary>
        public IEnumerable<Fenberia.Data.Game> Subjects => games;

        public IGameActivityLogger Logger => logger;

        //Add more games from the Games in the Launcher
        public void AddSubjects([NotNull] IEnumerable<Fenberia.Data.Game> games)
        {
            // The attribute alone does not stop a null argument at runtime, hence the explicit
            // check.
            if (games == null)
            {
                throw new ArgumentNullException("Games must not be null");
            }

            //Only add games that are not yet in our list of games
            foreach (var game in games.Except(Subjects))
            {
                //Subscribe events for each game
                game.Updater.StatusChanged += OnGameStatusChanged;
                // Except skips games already tracked, so a game is never subscribed twice and
                // never fires its handlers twice.
                game.Updater.ErrorDataEvent += OnGameServicedErrorOccurred;
                this.games.Add(game);
            }
        }

        //Remove several games using our provided criteria
        public void RemoveSubjects([NotNull] IEnumerable<Fenberia.Data.Game> games)
        {
            if (games == null)
            {
                throw new ArgumentNullException("Games must not be null");
            }

            // Unsubscribing inside the predicate keeps detaching tied to removal; games passed in
            // but not tracked are left alone.
            this.games.RemoveAll(game =>
            {
                if (!games.Contains(game))
                {
                    return false;
                }

                //Unsubscribe all events
                game.Updater.StatusChanged -= OnGameStatusChanged;
                game.Updater.ErrorDataEvent -= OnGameServicedErrorOccurred;

                return true;
            });
        }

        #endregion

        #region Private Methods

        private void OnGameServicedErrorOccurred(object sender, ErrorData e)
        {
            logger.ErrorLog(e);
        }

        private void OnGameStatusChanged(object sender, StatusChangedArgs e)
        {
            // Every satisfied specification runs, so one status change can trigger several
            // activities, in specification order.
            foreach (var eventSpecification in subProcessSpecifications)
            {
                if (eventSpecification.Condition(e))
                {
                    logger.Log(eventSpecification.ActionName, e.ActivityId, e.Game, e.Properties);
                }
            }
        }

        #endregion
    }
}

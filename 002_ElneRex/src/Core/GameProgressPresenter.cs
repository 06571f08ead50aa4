/*
 * Supplies the function that turns an updater progress value into percent text; the download
 * variant uses a truncating format for patching and verify events and otherwise falls back to the
 * base rounding format.
 */
using System;
using Fenberia.Data;
using ElneRex.Services;

namespace Core
{
    internal class GameProgressPresenter : IGameProgressPresenter
    {
        private readonly IGameUpdater _gameUpdater;

        public GameProgressPresenter(IGameUpdater gameUpdater)
        {
            _gameUpdater = gameUpdater;
        }

        public IGameUpdater GameUpdater { get { return _gameUpdater; } }

        public virtual Func<double, string> GetDisplayTextConverter(UpdaterProgressArgs eventArgs)
        {
            // The custom format rounds to a whole number and groups thousands per the current
            // culture, so 42.7 becomes "43%".
            Func<double, string> mtConverter = (d => d.ToString("#,##0") + "%");
            return mtConverter;
        }
    }

    internal class DownloadProgressPresenter : GameProgressPresenter
    {
        /// <summary>
        /// Static, so one delegate is built on first use and shared by every instance.
        /// </summary>
        private static Func<double, string> _progressConverter;

        public DownloadProgressPresenter(IGameUpdater gameUpdater) : base(gameUpdater) { }

        public override Func<double, string> GetDisplayTextConverter(UpdaterProgressArgs eventArgs)
        {
            if (eventArgs.EventType == UpdaterEventType.Patching || eventArgs.EventType == UpdaterEventType.Verify)
            {
                // Casting to uint drops the fraction, so 42.7 shows as "42%" here instead of the
                // base class's "43%".
                return _progressConverter ?? (_progressConverter = (d => ((uint)d).ToString() + "%"));
            }

            return base.GetDisplayTextConverter(eventArgs);
        }
    }
}

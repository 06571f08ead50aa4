/*
 * Exposes a game updater and, for each progress event, a converter from number to display text.
 */
using System;
using Fenberia.Data;

namespace ElneRex.Sevice
{
    public interface IGameProgressPresenter
    {
        IGameUpdater GameUpdater { get; }

        Func<double, string> GetDisplayTextConverter(UpdaterProgressArgs eventArgs);
    }
}

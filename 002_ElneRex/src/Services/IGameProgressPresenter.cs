/*
 * Exposes a game updater and, for each progress event, a function that turns a double into display
 * text.
 */
using System;
using Fenberia.Data;

namespace ElneRex.Services
{
	public interface IGameProgressPresenter
	{
		IGameUpdater GameUpdater { get; }

		Func<double, string> GetDisplayTextConverter(UpdaterProgressArgs eventArgs);
	}
}

/*
 * Supplies one game activity logger together with a sequence of activity specifications.
 */
using System.Collections.Generic;

namespace ElneRex.Services.GameActivity
{
	public interface IGameAcitivityConfiguration
	{
		IGameActivityLogger Logger { get; }

		IEnumerable<GameActivitySpecification> Specifications { get; }
	}
}

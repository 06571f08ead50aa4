/*
 * Pairs a game-activity logger with a sequence of activity specifications.
 */
using System.Collections.Generic;

namespace ElneRex.Sevice.GameActivity
{
    public interface IGameAcitivityConfiguration
    {
        IGameActivityLogger Logger { get; }
        IEnumerable<GameActivitySpecification> Specifications { get; }
    }
}

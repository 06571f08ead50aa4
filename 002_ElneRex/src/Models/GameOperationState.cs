/*
 * Groups a game's current process step, its exe enable flags and the validator to apply, as
 * settable properties with no logic.
 */
using ElneRex.Enums;
using Fenberia.Data.Enums;
using ElneRex.Validator;

namespace ElneRex.Models
{
    public class GameOperationState
    {
        public GameOperationState()
        {

        }

        public GameProcessSteps GameProcessStep { get; set; }

        public ExeEnableFlags ExeEnableFlag { get; set; }

        public IGameOperationValidator Validator { get; set; }
    }
}

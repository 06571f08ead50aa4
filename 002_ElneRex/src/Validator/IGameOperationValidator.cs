/*
 * Asynchronously validates a game operation for a game id, taking a needCssCheck flag.
 */
using System.Threading.Tasks;

namespace ElneRex.Validator
{
	public interface IGameOperationValidator
	{
		Task<bool> Validate(bool needCssCheck, string gameId);
	}
}

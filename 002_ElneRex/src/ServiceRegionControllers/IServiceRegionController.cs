/*
 * Contract for reloading game groups, checking a chosen publish continent, and asynchronously
 * checking for an in-house role.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;

namespace ElneRex.ServiceRegionControllers
{
	public interface IServiceRegionController
	{
		Task<IList<GameGroup>> ReloadGameGroupAsync();

		bool GetHasSelectPublishContinent(PublishContinentData selectedContinent);

		Task<bool> GetHasInHouseRole();
	}
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;

namespace ElneRex.ViewModels
{
	public interface ILauncherServiceProvider
	{
		/// <summary>
		/// Writable so that a fresh sign-in result can replace the stored one.
		/// </summary>
		LoginResult LoginResult { get; set; }

		Task<IEnumerable<MyRoles>> GetLauncherRolesAsync();

		/// <summary>
		/// Without needRefresh, a cached list may be returned; a null filter keeps every game.
		/// </summary>
		Task<IList<GameGroup>> GetGameGroupAsync(bool needRefresh = false, Predicate<Game> gamefilter = null);

		Task<string> tokenConvert(string sid);

		/// <summary>The launcher's service layer the region controllers read the region, roles and groups from.</summary>
		ILauncherService LauncherService => ElneRex.LauncherService.Instance;
	}
}

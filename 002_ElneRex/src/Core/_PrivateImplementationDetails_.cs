/*
 * Two holder classes each expose one static field, shared process-wide: a saved user ID list and a
 * pending length task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data.Models.Login;

namespace Core
{
	internal sealed class SavedUserIdsHolder
	{
		internal static IList<SavedUserId> SavedUserIds;
	}

	internal sealed class PendingLengthHolder
	{
		/// <summary>
		/// Like SavedUserIds, this field starts null until some code assigns it.
		/// </summary>
		internal static Task<long> PendingLength;
	}
}

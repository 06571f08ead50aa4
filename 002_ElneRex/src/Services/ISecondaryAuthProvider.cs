/*
 * Supplies a title UriInfo and the status view models for the secondary authentication services.
 */
using System.Collections.Generic;
using Fenberia.Data;
using ElneRex.ViewModels.SecondaryAuthentication;

namespace ElneRex.Services
{
	public interface ISecondaryAuthProvider
	{
		UriInfo TitleInfo { get; }

		IEnumerable<SecondaryAuthServiceStatusViewModelBase> Items { get; }
	}
}

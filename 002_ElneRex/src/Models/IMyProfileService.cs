/*
 * Contract for getting a MyProfile asynchronously through a single GetMyProfile call.
 */
using System.Threading.Tasks;

namespace ElneRex.Models
{
	public interface IMyProfileService
	{
		Task<MyProfile> GetMyProfile();
	}
}

using System.Collections.Generic;

namespace Fenberia.Data
{
    /// <summary>The profile links of the launcher.</summary>
    public class Profile : List<ProfileUriInfo>
    {
    }
}

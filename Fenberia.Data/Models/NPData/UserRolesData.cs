using System.Collections.Generic;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Names of the roles an account may be served with.</summary>
    public class UserRolesData
    {
        public IList<string> Serviceable { get; set; } = new List<string>();
    }
}

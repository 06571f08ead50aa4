using System.Collections.Generic;
using Fenberia.Data.Enums;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>The second factor an account signs in with and the ones it may fall back to.</summary>
    public class AccountAuthMode
    {
        public SecondaryAuthType AuthenticationMethod { get; set; }

        public IList<SecondaryAuthType> AvailableAuthenticationMethods { get; set; } = new List<SecondaryAuthType>();
    }
}

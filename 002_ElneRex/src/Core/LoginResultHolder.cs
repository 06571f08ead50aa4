/*
 * Keeps whichever login result was last assigned as shared static state, initially null.
 */
using Fenberia.Data.Models.NPData;

namespace Core
{
    internal sealed class LoginResultHolder
    {
        internal static LoginResult LastLoginResult;
    }
}

namespace Fenberia.Data.Models.NPData
{
    /// <summary>
    /// Outcome of a sign-in: the platform session ids and the account, or the error when it failed.
    /// </summary>
    public class LoginResult
    {
        public string SessionId { get; set; }

        public string PlayPcClientSessionId { get; set; }

        public string PlaySsoSessionId { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public LoginAccount Account { get; set; }

        /// <summary>Null when the sign-in went through.</summary>
        public ErrorResult Error { get; set; }

        /// <summary>The account's display name.</summary>
        public override string ToString()
        {
            return UserName;
        }
    }
}

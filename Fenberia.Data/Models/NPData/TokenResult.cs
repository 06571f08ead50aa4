namespace Fenberia.Data.Models.NPData
{
    /// <summary>
    /// A token for an app. While a second factor is pending, Token and Code stay null and SecondaryAuthKey names
    /// the pending request.
    /// </summary>
    public class TokenResult
    {
        public string Token { get; set; }

        public string Code { get; set; }

        public string SecondaryAuthKey { get; set; }

        public string Nickname { get; set; }
    }
}

namespace ElneRex
{
    /// <summary>
    /// Shows an account id without giving it away: the first two characters stay, the rest of the
    /// name (before any '@') turns into '*'; the mail domain stays.
    /// </summary>
    public static class AccountNameFormatter
    {
        public static string Mask(string accountId)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                return string.Empty;
            }

            int at = accountId.IndexOf('@');
            int nameLength = at < 0 ? accountId.Length : at;
            int shown = System.Math.Min(2, nameLength);
            return accountId.Substring(0, shown) + new string('*', nameLength - shown) + accountId.Substring(nameLength);
        }
    }
}

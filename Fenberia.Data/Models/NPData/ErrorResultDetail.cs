namespace Fenberia.Data.Models.NPData
{
    /// <summary>Details the platform adds to an error: the account's e-mail and a message in the user's language.</summary>
    public class ErrorResultDetail
    {
        public string Email { get; set; }

        public string Message { get; set; }

        public string LocalizationMmessage()
        {
            return Message;
        }
    }
}

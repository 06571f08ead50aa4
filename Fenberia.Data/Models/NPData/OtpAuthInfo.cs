namespace Fenberia.Data.Models.NPData
{
    /// <summary>OTP state of an account; while it is initial (not set up) Url leads to the set-up page.</summary>
    public class OtpAuthInfo
    {
        public bool IsInitial { get; set; }

        public string Url { get; set; }
    }
}

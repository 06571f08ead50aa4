namespace Fenberia.Data.Models.NPData
{
    /// <summary>Profile data the platform keeps for an account.</summary>
    public class UserProfile
    {
        public string UserId { get; set; }

        public string NickName { get; set; }

        public int Age { get; set; }

        /// <summary>0 until the account agreed to game play; 1 and up afterwards.</summary>
        public int GamePlayAgreementLevel { get; set; }
    }
}

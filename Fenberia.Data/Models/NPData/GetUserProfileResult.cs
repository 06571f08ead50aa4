namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to a profile lookup.</summary>
    public class GetUserProfileResult
    {
        public string UserId { get; set; }

        public UserProfile Profile { get; set; }
    }
}

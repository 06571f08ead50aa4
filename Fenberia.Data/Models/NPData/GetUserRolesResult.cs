namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to a role lookup; Data is only filled when Result is true.</summary>
    public class GetUserRolesResult
    {
        public bool Result { get; set; }

        public UserRolesData Data { get; set; }
    }
}

namespace Fenberia.Data.Models.NPData
{
    /// <summary>The signed-in account as the platform names it.</summary>
    public class LoginAccount
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}

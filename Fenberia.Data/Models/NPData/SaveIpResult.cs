namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to the request to remember the client's address for the account.</summary>
    public class SaveIpResult : ApiResult
    {
    }
}

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to the check of an IP auth code.</summary>
    public class VerifyResult : ApiResult
    {
    }
}

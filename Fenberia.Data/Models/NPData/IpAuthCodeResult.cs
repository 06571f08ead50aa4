namespace Fenberia.Data.Models.NPData
{
    /// <summary>Answer to a request to mail an IP auth code.</summary>
    public class IpAuthCodeResult : ApiResult
    {
    }
}

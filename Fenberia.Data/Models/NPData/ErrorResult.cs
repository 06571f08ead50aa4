namespace Fenberia.Data.Models.NPData
{
    /// <summary>
    /// A platform error: its code, a title and text to show, and optional details.
    /// </summary>
    public class ErrorResult
    {
        public ErrorResult()
        {
        }

        public ErrorResult(string errorContent)
        {
            ErrorContent = errorContent;
        }

        public ErrorResult(NPErrorCode errorCode, string errorContent = null)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }

        public NPErrorCode ErrorCode { get; set; }

        public string ErrorTitle { get; set; }

        public string ErrorContent { get; set; }

        public ErrorResultDetail Detail { get; set; }

        /// <summary>Same details as <see cref="Detail"/>.</summary>
        public ErrorResultDetail ErrorResultDetail => Detail;

        public int GetCode()
        {
            return (int)ErrorCode;
        }
    }
}

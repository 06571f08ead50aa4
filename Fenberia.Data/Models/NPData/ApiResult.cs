using NP.Sdk.Core;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>
    /// Answer of a platform call: how it ended and the platform's answer code.
    /// </summary>
    public abstract class ApiResult
    {
        public ApiResultStatus Status { get; set; }

        /// <summary>The platform's answer: code 200 when the call went through, else the error code.</summary>
        public NPResponse Error { get; set; }
    }
}

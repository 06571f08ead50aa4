using NP.Sdk.Core;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>
    /// Answer of a platform call: how it ended and, when it failed, the platform's code.
    /// </summary>
    public abstract class ApiResult
    {
        public ApiResultStatus Status { get; set; }

        /// <summary>Null when the call went through.</summary>
        public NPResponse Error { get; set; }
    }
}

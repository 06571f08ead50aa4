using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using NP.Sdk.Core;

namespace Fenberia.Data
{
    /// <summary>The answer to a sign-in validation: its status, the second step it asks for, and the error if it failed.</summary>
    public class ValidateResult
    {
        /// <summary>A result no validation has filled in yet.</summary>
        public static ValidateResult Default => new ValidateResult();

        /// <summary>A failed result without further detail.</summary>
        public static ValidateResult FailedResult => new ValidateResult { Status = ValidateResultStatus.Failed };

        public ValidateResultStatus Status { get; set; }

        public ValidateResultType ResultType { get; set; }

        public SecondaryAuthType SecondaryAuthType { get; set; }

        public ValidateMessageType MessageType { get; set; }

        public ErrorResult ErrorResult { get; set; }

        /// <summary>The platform's answer to the sign-in.</summary>
        public NPResponse Error { get; set; }

        public LoginResult LoginResult { get; set; }

        /// <summary>The error to show; null when there is none.</summary>
        public ErrorResult GetMessage() => ErrorResult;

        public ValidateMessageType GetMessageType() => MessageType;
    }
}

using System;
using System.Collections.Generic;

namespace Fenberia.Data.Models.Update
{
    public class UpdateErrorData : EventArgs
    {
        public UpdateErrorData(int errorCode, string errorMessage = null, Exception errorException = null)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            ErrorException = errorException;
        }

        public int ErrorCode { get; }
        public string ErrorMessage { get; }
        public Exception ErrorException { get; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}

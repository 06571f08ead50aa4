/*
 * Exception for an NcStreamer error. It keeps the category, numeric code and message as read-only
 * properties and also joins all three into the base Message, so callers get both separate values
 * and one readable line.
 */
using System;
using NcStreamer.Remote;

namespace ElneRex.Exceptions
{
    public class NcStreamerException : Exception
    {
        private readonly ErrorCategory category;
        private readonly int errorCode;
        private readonly string errorMessage;

        public NcStreamerException(ErrorCategory category, int errorCode, string errorMessage)
            : base($"Error has occured. Category: {category}, Error Code: {errorCode}, Error Message: {errorMessage}")
		{
            this.category = category;
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public ErrorCategory Category => this.category;
        public int ErrorCode => this.errorCode;
        public string ErrorMessage => this.errorMessage;
    }
}

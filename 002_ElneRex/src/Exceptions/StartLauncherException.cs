/*
 * Exception for a failed launcher start. Message gets a fixed prefix, while ErrorMessage returns
 * the caller's text without it.
 */
using System;

namespace ElneRex.Exceptions
{
    public class StartLauncherException : Exception
    {
        private readonly string errorMessage;

        public StartLauncherException(string message, Exception innerException)
            : base($"Start launcher exception. error message: {message}", innerException)
        {
            errorMessage = message;
        }

        public string ErrorMessage => errorMessage;
    }
}

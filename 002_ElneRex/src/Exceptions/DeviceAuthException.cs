/*
 * Exception for a failed authentication that places the given error code in its message text.
 */
using System;

namespace ElneRex.Exceptions
{
    public class DeviceAuthException : Exception
    {
        public DeviceAuthException(string errorCode)
            : base($"Authentication failed. Error code: {errorCode}")
        { }
    }
}

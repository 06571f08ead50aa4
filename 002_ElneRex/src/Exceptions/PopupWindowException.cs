/*
 * Exception for popup window failures that keeps the causing exception as its inner exception.
 */
using System;

namespace ElneRex.Exceptions
{
    public class PopupWindowException : Exception
    {
        public PopupWindowException(string message, Exception exception)
            : base(message, exception)
        { }
    }
}

/*
 * Exception that carries only a caller-supplied message, with no inner exception.
 */
using System;

namespace ElneRex.Exceptions
{
    public class MPlayerAgentException : Exception
    {
        public MPlayerAgentException(string message) : base(message)
        {
            
        }
    }
}

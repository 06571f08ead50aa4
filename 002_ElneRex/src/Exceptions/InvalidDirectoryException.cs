/*
 * Exception for a directory that can't be read, with the path placed in the message.
 */
using System;

namespace ElneRex.Exceptions
{
    public class InvalidDirectoryException : Exception
    {
        public InvalidDirectoryException(string path)
            : base($"Can't read directory: {path}")
        { }
    }
}

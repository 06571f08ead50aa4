namespace ElneRex.Exceptions
{
    using System;
    using Fenberia.Data;

    /// <summary>
    /// Thrown for a failed game update, carrying the underlying cause as the inner exception.
    /// </summary>
    public class GameUpdateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameUpdateException"/> class.
        /// </summary>
        /// <param name="message">An message describing the exception that is thrown.</param>
        /// <param name="innerException">An exception that caused the current exception.</param>
        public GameUpdateException(string message, Exception innerException): base(message, innerException)
        {
        }
    }
}

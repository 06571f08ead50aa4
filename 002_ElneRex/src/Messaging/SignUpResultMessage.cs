/*
 * Reports a sign-up outcome: success holds exactly when a non-empty token was given, and the token
 * constructor throws on null or empty. The parameterless form represents failure, with an optional
 * Error.
 */
using System;

namespace ElneRex.Messaging
{
    public class SignUpResultMessage
    {
        private readonly string _token;
        private string _error;

        public SignUpResultMessage()
        {
        }

        public SignUpResultMessage(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException(nameof(token));
            }

            _token = token;
        }

        public bool IsSuccess => string.IsNullOrEmpty(Token) == false;

        public string Token => _token;

        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }
    }
}

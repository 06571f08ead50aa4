/*
 * Carries a sign-up outcome where success depends only on a non-empty token, so the error
 * constructor, which leaves the token null, always reports failure.
 */
namespace ElneRex.Models
{
	public class SignUpResult
	{
		public SignUpResult(string token)
		{
			this.token = token;
		}

		public SignUpResult(int error, string errorMessage = null)
		{
			this.error = error;
			// Null becomes empty, so ErrorMessage can be read without a null check.
			this.errorMessage = (string.IsNullOrEmpty(errorMessage) ? string.Empty : errorMessage);
		}

		public string Token
		{
			get
			{
				return this.token;
			}
		}

		public bool IsSuccess
		{
			get
			{
				return (string.IsNullOrEmpty(this.Token) ? 1 : 0) == 0;
			}
		}

		public int Error
		{
			get
			{
				return this.error;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return this.errorMessage;
			}
		}

		private readonly string token;

		private readonly int error;

		private readonly string errorMessage;
	}
}

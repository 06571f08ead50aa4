/*
 * Describes how a third-party sign-in ended, as Success, Failure or Cancel, chosen by which
 * constructor runs, and every field is read-only after construction.
 */
using System;
using ElneRex.Enums;
using Newtonsoft.Json;
namespace ElneRex.Models
{
	public class ThirdPartySignInResultParam
	{
		public ThirdPartySignInResultParam(string token)
		{
			// A success must carry a token, so a null or empty one throws instead of producing a
			// Success with nothing to use.
			if (string.IsNullOrEmpty(token))
			{
				throw new ArgumentException("token");
			}
			this.token = token;
			this.result = ThirdPartySignInResultKind.Success;
		}

		public ThirdPartySignInResultParam(int error, string errorMsg = null)
		{
			this.error = error;
			// Unlike SignUpResult, the message is kept as given, so it may be null, and the token
			// stays null.
			this.errorMessage = errorMsg;
			this.result = ThirdPartySignInResultKind.Failure;
		}

		public ThirdPartySignInResultParam()
		{
			// A cancel holds no token, error 0 and a null message.
			this.result = ThirdPartySignInResultKind.Cancel;
		}

		/// <summary>
		/// Read back from a result message (JSON), so a success keeps its token instead of arriving as a cancel.
		/// </summary>
		[JsonConstructor]
		private ThirdPartySignInResultParam(ThirdPartySignInResultKind result, string token, int error, string errorMessage)
		{
			this.result = result;
			this.token = token;
			this.error = error;
			this.errorMessage = errorMessage;
		}

		public ThirdPartySignInResultKind Result
		{
			get
			{
				return this.result;
			}
		}

		public string Token
		{
			get
			{
				return this.token;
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

		private readonly ThirdPartySignInResultKind result;

		private readonly string token;

		private readonly int error;

		private readonly string errorMessage;
	}
}

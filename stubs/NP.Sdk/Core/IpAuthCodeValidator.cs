// Stand-in for the platform SDK (NP.Sdk.Core): format check of a mailed IP auth code (six digits) before it is sent.
namespace NP.Sdk.Core
{
    public enum IpAuthCodeValidation
    {
        Valid,
        Empty,
        TooShort,
        TooLong,
        InvalidCharacters
    }

    public static class IpAuthCodeValidator
    {
        public const int CodeLength = 6;

        public static IpAuthCodeValidation Validate(string code)
        {
            if (string.IsNullOrEmpty(code))
                return IpAuthCodeValidation.Empty;
            if (code.Length < CodeLength)
                return IpAuthCodeValidation.TooShort;
            if (code.Length > CodeLength)
                return IpAuthCodeValidation.TooLong;
            foreach (char c in code)
            {
                if (c < '0' || c > '9')
                    return IpAuthCodeValidation.InvalidCharacters;
            }
            return IpAuthCodeValidation.Valid;
        }
    }
}

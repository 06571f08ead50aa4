/*
 * Extension that removes a given suffix from a string once, returning the input unchanged when
 * either argument is null or nothing matches.
 */
using System;

namespace System
{
    public static class StringExtensions
	{
		public static string RemoveTail(this string str, string tailString)
		{
			if (str == null) return str;
			if (tailString == null) return str;
			if (str.Length < tailString.Length) return str;
			if (str.EndsWith(tailString))
			{
				// Example: "file.txt".RemoveTail(".txt") gives "file".
				str = str.Substring(0, str.Length - tailString.Length);
			}
			return str;
		}
	}
}

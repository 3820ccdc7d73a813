/*
 * Checks typed emails. Validate accepts any non-empty string made only of letters, digits and the
 * listed symbols, without checking where '@' falls.
 */
using System;
using System.Text.RegularExpressions;

namespace AutopilotPatternSyncer.Logic
{
	public static class UserEmail
	{
		public static bool CheckTooLong(string email)
		{
			return (email.Length > 40);
		}

		public static bool Validate(string email)
		{
			if(email.Length == 0) { return false; }

			Regex rgx = new Regex(@"^[a-zA-Z0-9\.!#\$%&'\+\-=\?\^_`{\|}~@]*$");
			return rgx.IsMatch(email);
		}

		public static string EncodeToFilename(string email)
		{
			return email.ToLower();
		}
	}
}

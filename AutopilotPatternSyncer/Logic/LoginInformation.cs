/*
 * Holds the email and the FTP host, login and password for one upload target. Only the static
 * factories can build it, and each one fills in fixed connection values.
 */
using System;

namespace AutopilotPatternSyncer.Logic
{
	public class LoginInformation
	{
		public string Email { get; private set; }

		public string FtpHost { get; private set; }
		public string FtpLogin { get; private set; }
		public string FtpPassword { get; private set; }

		/// <summary>
		/// The email is lower-cased here, so every instance stores it that way; a null email
		/// throws.
		/// </summary>
		private LoginInformation(string email)
		{
			Email = email.ToLower();
		}

		public static LoginInformation Localhost(string email)
		{
			LoginInformation info = new LoginInformation(email);
			info.FtpHost = "ftp://127.0.0.1";
			info.FtpLogin = "anonymous";
			info.FtpPassword = "anonymous";
			return info;
		}

		public static LoginInformation NorvetroServer(string email)
		{
			LoginInformation info = new LoginInformation(email);
			info.FtpHost = "ftp://www.staging.example";
			info.FtpLogin = "<FTP_LOGIN>";
			info.FtpPassword = "<FTP_PASSWORD>";
			return info;
		}

		public static LoginInformation LansatoDesigner(string email)
		{
			LoginInformation info = new LoginInformation(email);
			info.FtpHost = "ftp://ftp.uploads.example";
			info.FtpLogin = "<FTP_LOGIN>";
			info.FtpPassword = "<FTP_PASSWORD>";
			return info;
		}
	}
}

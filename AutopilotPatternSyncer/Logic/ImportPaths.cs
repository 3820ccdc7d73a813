/*
 * Works out where pattern data lives in an installation and where converted output goes. The
 * constructor checks for the database layout first: if the PatDb file exists it sets only the
 * database location, otherwise it sets the tag and thumbnail folders without checking that they
 * exist. So only one of the two groups is non-null. The static helpers give default install
 * folders and test a folder for either layout, so a caller can check a path before constructing.
 */
using System;
using System.IO;

namespace AutopilotPatternSyncer.Logic
{
	public class ImportPaths
	{
		public string TagsIn { get; private set; }
		public string ThumbsIn { get; private set; }
		public string Out { get; private set; }

		public bool Mach3 { get; private set; }
		public string DBLoc { get; private set; }

		public ImportPaths(string installationPath, string outputDirectory)
		{
			Mach3 = ValidateMach3Directory(installationPath);
			if (Mach3)
			{
				DBLoc = Path.Combine(installationPath, "DATA", "PATTERNS", "PatDb");
			}
			else
			{
				TagsIn = Path.Combine(installationPath, "DATA", "TAG");
				ThumbsIn = Path.Combine(installationPath, "DATA", "THUMBNAILS");
			}
			Out = outputDirectory;
		}

		/// <summary>
		/// On a 64-bit OS this picks the 32-bit Program Files folder rather than the native one.
		/// </summary>
		public static string GetStandardAutopilotPath()
		{
			string progFiles;
			if (Environment.Is64BitOperatingSystem)
			{
				progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			}
			else
			{
				progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}

			string path = Path.Combine(progFiles, "AUTOPILOT");
			return path;
		}

		public static string GetStandardMach3Path()
		{
			string progFiles;
			if (Environment.Is64BitOperatingSystem)
			{
				progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			}
			else
			{
				progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}

			string path = Path.Combine(progFiles, "SelteNo", "Autopilot");
			return path;
		}


		/// <summary>
		/// Short-circuits: returns true only when the folder and each nested folder exist, checked
		/// outermost first.
		/// </summary>
		public static bool ValidateAutopilotDirectory(string path)
		{
			if (Directory.Exists(path) && 
				Directory.Exists(Path.Combine(path, "DATA")) && 
				Directory.Exists(Path.Combine(path, "DATA", "TAG")) && 
				Directory.Exists(Path.Combine(path, "DATA", "THUMBNAILS")))
			{
				return true;
			}
			return false;
		}

		public static bool ValidateMach3Directory(string path)
		{
			if (Directory.Exists(path) &&
				Directory.Exists(Path.Combine(path, "DATA")) &&
				Directory.Exists(Path.Combine(path, "DATA", "PATTERNS")) &&
				File.Exists(Path.Combine(path, "DATA", "PATTERNS", "PatDb")))
			{
				return true;
			}
			return false;
		}
	}
}

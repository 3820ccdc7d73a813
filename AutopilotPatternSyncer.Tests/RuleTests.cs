/*
 * Checks the rule-level pieces on their own, without workers or a server. These are email
 * validation and the 40-character length limit, how ImportPaths recognises an install folder by
 * its layout, how ImportProgress computes its percentage and text, and how FtpFileInfo parses Unix
 * "ls -l" style listing lines.
 */
using System;
using System.IO;
using System.Linq;
using AutopilotPatternSyncer.Logic;
using Xunit;

namespace AutopilotPatternSyncer.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EmailValidationAcceptsOnlyAsciiLettersDigitsAndListedSymbols()
        {
            // Case is kept in the domain, and each listed symbol is allowed in the local part.
            Assert.True(UserEmail.Validate("a.b!#$%&'+-=?^_`{|}~@Example9.com"));
            Assert.False(UserEmail.Validate(""));
            Assert.False(UserEmail.Validate("a b@example.com"));
            Assert.False(UserEmail.Validate("jörg@example.com"));
            // 40 characters pass and 41 are too long, so the limit is 40 inclusive.
            Assert.False(UserEmail.CheckTooLong(new string('a', 40)));
            Assert.True(UserEmail.CheckTooLong(new string('a', 41)));
        }

        [Fact]
        public void InstallationFoldersAreValidatedByTheirLayout()
        {
            var autopilot = TestFiles.NewFolder();
            // A TAG folder alone is not enough. THUMBNAILS must exist too.
            Directory.CreateDirectory(Path.Combine(autopilot, "DATA", "TAG"));
            Assert.False(ImportPaths.ValidateAutopilotDirectory(autopilot));
            Directory.CreateDirectory(Path.Combine(autopilot, "DATA", "THUMBNAILS"));
            Assert.True(ImportPaths.ValidateAutopilotDirectory(autopilot));
            // A valid folder of the first layout is not taken for the database layout.
            Assert.False(ImportPaths.ValidateMach3Directory(autopilot));

            var mach3 = TestFiles.NewFolder();
            var patDb = Path.Combine(mach3, "DATA", "PATTERNS", "PatDb");
            // PatDb must be a file. A directory with that name is refused.
            Directory.CreateDirectory(patDb);
            Assert.False(ImportPaths.ValidateMach3Directory(mach3));
            Directory.Delete(patDb);
            File.WriteAllText(patDb, "");
            Assert.True(ImportPaths.ValidateMach3Directory(mach3));

            var paths = new ImportPaths(mach3, "out");
            Assert.True(paths.Mach3);
            Assert.Equal(patDb, paths.DBLoc);
            // For the database layout ImportPaths fills DBLoc and leaves the thumbnail input path
            // null.
            Assert.Null(paths.ThumbsIn);
        }

        [Fact]
        public void ImportProgressRoundsDownAndCountsNothingToImportAsDone()
        {
            // With nothing to import the progress counts as finished, not as a division by zero.
            Assert.Equal(100, new ImportProgress(0, 0, 0, 0, "").CalculatePercent());
            var progress = new ImportProgress(3, 4, 0, 0, "").WithProcessedThumbsCount(2).WithProcessedTagsCount(1);
            // 3 tags plus 4 thumbnails make 7 items, and 2 + 1 = 3 are done. 3/7 is 42.86%, which
            // rounds down to 42.
            Assert.Equal(42, progress.CalculatePercent());
            Assert.Equal("Importing tags: 1 of 3", progress.ProgressText);
        }

        [Fact]
        public void FtpListingLinesAreParsed()
        {
            // The "." and ".." entries and the blank trailing line are dropped. The name after the
            // time column is taken whole, spaces included.
            var infos = FtpFileInfo.ListFromUnixLs(
                "drwxrwxrwx   2 root     root         4096 Dec 14 18:50 .\r\n" +
                "drwxr-xr-x   3 root     root         4096 Dec 14 18:50 ..\r\n" +
                "-rw-r--r--   1 root     root        12345 Dec 14 18:50 a b.png\r\n" +
                "drwxr-xr-x   2 root     root         4096 Jan  3  2025 user@example.com\r\n\r\n");

            Assert.Equal(2, infos.Count);
            Assert.Equal(ObjectType.File, infos[0].ObjectType);
            Assert.Equal("a b.png", infos[0].Name);
            Assert.Equal(12345, infos[0].FileSize);
            Assert.Equal("18:50", infos[0].Time);
            // The permissions array holds the last rwx triplet of the mode string.
            Assert.Equal("r--", new string(infos[0].Permissions));
            Assert.Equal(ObjectType.Directory, infos[1].ObjectType);
            Assert.Equal("user@example.com", infos[1].Name);
            // An entry with a year instead of a time keeps the date text as listed, double spaces
            // included, and leaves Time empty.
            Assert.Equal("Jan  3  2025", infos[1].Date);
            Assert.Equal("", infos[1].Time);

            // A symbolic link ('l' type) is not accepted and throws instead of being skipped.
            Assert.Throws<ArgumentException>(() => FtpFileInfo.ListFromUnixLs("lrwxrwxrwx 1 root root 4 Dec 14 18:50 link -> a"));
        }
    }
}

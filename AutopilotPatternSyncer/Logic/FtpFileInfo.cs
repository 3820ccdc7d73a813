using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace AutopilotPatternSyncer.Logic
{
    /// <summary>
    /// Represents the remote file or folder real time listing
    /// </summary>
    public class FtpFileInfo
    {
        /// <summary>
        /// Group 1 is "d" or "-". Group 2 captures only the last of the three permission triplets.
        /// Group 3 is the size, group 4 is the month, day and optional year, and group 5 is the
        /// optional time. Group 6 is the name, and \s? absorbs a trailing "\r". Lines of any other
        /// type, such as links, do not match.
        /// </summary>
        static Regex lsregex = new Regex(
            @"^([d-])([rwxt-]{3}){3}\s+\d{1,}\s+.*?(\d{1,})\s+(\w+\s+\d{1,2}\s+(?:\d{4})?)(\d{1,2}:\d{2})?\s(.+?)\s?$",
            RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Item type
        /// </summary>
        public ObjectType ObjectType { get; private set; }
        /// <summary>
        /// File permissions
        /// </summary>
        public char[] Permissions { get; private set; }
        /// <summary>
        /// File size in bytes
        /// </summary>
        public int FileSize { get; private set; }
        /// <summary>
        /// File modified date
        /// </summary>
        public string Date { get; private set; }
        /// <summary>
        /// File modified time
        /// </summary>
        public string Time { get; private set; }
        /// <summary>
        /// File name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Constructor for an FTP line from the LS listing
        /// </summary>
        /// <param name="lsLine"></param>
        public FtpFileInfo(string lsLine)
        {
            var match = lsregex.Match(lsLine);
            if (match.Success)
            {
                var groups = match.Groups;
                // Only "d" or "-" can reach here, so the lookup cannot miss.
                this.ObjectType = new Dictionary<string, ObjectType>() { { "d", ObjectType.Directory }, { "-", ObjectType.File } }[groups[1].Value];
                this.Permissions = groups[2].Value.ToArray();
                // A size above int.MaxValue makes Convert.ToInt32 throw OverflowException.
                this.FileSize = Convert.ToInt32(groups[3].Value);
                this.Date = groups[4].Value;
                this.Time = groups[5].Value;
                this.Name = groups[6].Value;
            }
            else
                throw new ArgumentException(string.Format("Ftp response string line must match UNIX's ls format: {0}", lsLine));
        }

        public static IList<FtpFileInfo> ListFromUnixLs(string lsLines)
        {
            var lines = lsLines.Split('\n');
            var nonEmptyLines = lines.Where(line => !string.IsNullOrWhiteSpace(line));
            // A non-blank line that does not match, such as a "total" header, throws and aborts
            // the whole listing. Removing "." and ".." keeps tree walks from looping.
            var infos = nonEmptyLines.Select(line => new FtpFileInfo(line)).Where(fileInfo => fileInfo.Name != "." && fileInfo.Name != "..").ToList();
            return infos;
        }
    }
}

/*
 * Tests the import worker end to end on two install layouts built in temporary folders: a
 * thumbnail folder with a tag folder, and a SQLite PatDb file. Each test builds the input, checks
 * how ImportPaths classifies the folder through paths.Mach3, then runs ImportWorker through
 * TestFiles.Run, which returns the worker's error (null on success). The assertions then check
 * which PNGs were written, the exact text of tags.txt, and that each PNG's alpha channel follows
 * the dark half of its source picture.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using AutopilotPatternSyncer.Logic;
using Mono.Data.Sqlite;
using Xunit;

namespace AutopilotPatternSyncer.Tests
{
    public class ImportTests
    {
        [Fact]
        public void ImportsAnAutopilotInstallation()
        {
            // Both DATA/THUMBNAILS and DATA/TAG must exist for the folder to be read as this
            // layout rather than the database one.
            var install = TestFiles.NewFolder();
            var thumbs = Directory.CreateDirectory(Path.Combine(install, "DATA", "THUMBNAILS")).FullName;
            var tags = Directory.CreateDirectory(Path.Combine(install, "DATA", "TAG")).FullName;
            foreach (var name in new[] { "zebra", "arch", "plain" })
                using (var bmp = TestFiles.HalfBlack(false))
                    bmp.Save(Path.Combine(thumbs, name + ".jpg"), ImageFormat.Jpeg);
            // This tag file has a section header, a duplicate Flowers with extra spaces, and
            // differently spaced '=' signs. The expected "arch\tFlowers\tBorders" shows that the
            // header is ignored, values are trimmed, duplicates collapse and first-seen order is
            // kept.
            File.WriteAllText(Path.Combine(tags, "arch.tag"), "[Tag]\nTagName = Flowers\nTagName=Borders\nTagName =  Flowers\n");
            File.WriteAllText(Path.Combine(tags, "zebra.tag"), "TagName = Animals\n");
            // A tag file with no matching thumbnail must produce nothing. "Lost" never appears in
            // tags.txt.
            File.WriteAllText(Path.Combine(tags, "orphan.tag"), "TagName = Lost\n");
            var output = TestFiles.NewFolder();
            // A leftover file in the output folder must be gone after the import, since the
            // expected listing has no stale.png.
            File.WriteAllText(Path.Combine(output, "stale.png"), "old");

            var paths = new ImportPaths(install, output);
            var worker = new ImportWorker();
            var percents = new ConcurrentBag<int>();
            // BackgroundWorker may raise ProgressChanged on pool threads and after
            // RunWorkerCompleted. That is why a ConcurrentBag collects the values and the test
            // polls for 100.
            worker.ProgressChanged += (s, e) => percents.Add(e.ProgressPercentage);

            Assert.False(paths.Mach3);
            Assert.Null(TestFiles.Run(worker, paths));

            Assert.Equal(new[] { "arch.png", "plain.png", "tags.txt", "zebra.png" },
                Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // Lines are sorted by pattern name, tab separated and joined by "\n" with no trailing
            // newline. "plain" has no tag file and gets "Uncategorized".
            Assert.Equal("arch\tFlowers\tBorders\nplain\tUncategorized\nzebra\tAnimals",
                File.ReadAllText(Path.Combine(output, "tags.txt")));
            // HalfBlack(false) blacks out the right half, so opaque pixels are expected where x >=
            // 8.
            TestFiles.AssertAlphaFollowsDarkness(Path.Combine(output, "arch.png"), (x, y) => x >= 8);
            Assert.True(SpinWait.SpinUntil(() => percents.Contains(100), 5000));
        }

        [Fact]
        public void ImportsAMach3Installation()
        {
            var install = TestFiles.NewFolder();
            var db = Path.Combine(Directory.CreateDirectory(Path.Combine(install, "DATA", "PATTERNS")).FullName, "PatDb");
            using (var connection = new SqliteConnection("Data Source=" + db + ";Version=3;"))
            {
                connection.Open();
                // Only the columns the importer reads are created. Pat2Tag links pattern IDs to
                // tag IDs.
                Execute(connection, "CREATE TABLE TagDB(ID INTEGER, Name TEXT); CREATE TABLE PatternDB(ID INTEGER, Pattern TEXT, Image BLOB); CREATE TABLE Pat2Tag(PatID INTEGER, TagID INTEGER);");
                Execute(connection, "INSERT INTO TagDB VALUES (1, 'Flowers'), (2, 'Animals'); INSERT INTO Pat2Tag VALUES (1, 1), (2, 2), (3, 1);");
                AddPattern(connection, 1, "rose", Encoded());
                AddPattern(connection, 2, "cat", Encoded());
                // "empty" (zero-length image) and "missing" (no image) must yield no PNG. "empty"
                // is linked to Flowers, yet it also stays out of tags.txt.
                AddPattern(connection, 3, "empty", new byte[0]);
                AddPattern(connection, 4, "missing", null);
            }
            var output = TestFiles.NewFolder();

            var paths = new ImportPaths(install, output);

            Assert.True(paths.Mach3);
            Assert.Null(TestFiles.Run(new ImportWorker(), paths));

            Assert.Equal(new[] { "cat.png", "rose.png", "tags.txt" },
                Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal("cat\tAnimals\nrose\tFlowers", File.ReadAllText(Path.Combine(output, "tags.txt")));
            // Stored black on top, so upright the black half is at the bottom.
            TestFiles.AssertAlphaFollowsDarkness(Path.Combine(output, "rose.png"), (x, y) => y >= 8);
        }

        /// <summary>
        /// Builds PNG bytes of a 16x16 picture whose top half is black, used as a stored pattern
        /// image.
        /// </summary>
        static byte[] Encoded()
        {
            using (var bmp = TestFiles.HalfBlack(true))
            using (var stream = new MemoryStream())
            {
                bmp.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Runs one or more semicolon-separated statements without reading results.
        /// </summary>
        static void Execute(SqliteConnection connection, string sql)
        {
            using (var command = new SqliteCommand(sql, connection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one PatternDB row through parameters, so the image goes in as a BLOB.
        /// </summary>
        static void AddPattern(SqliteConnection connection, int id, string pattern, byte[] image)
        {
            using (var command = new SqliteCommand("INSERT INTO PatternDB VALUES (@id, @pattern, @image)", connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@pattern", pattern);
                command.Parameters.AddWithValue("@image", image);
                command.ExecuteNonQuery();
            }
        }
    }
}

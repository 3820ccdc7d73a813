/*
 * Checks how PathGenerator turns nodes of an MRoot tree into text paths. The slash style picks the
 * separator, and the trailing-slash flag adds a separator only after directories and the root.
 * Absolute roots contribute their name while relative roots add no segment, the branched listing
 * follows a set order, and URLs percent-escape node names but not the root.
 */
using System.IO;
using Xunit;

namespace DirectoryModel.Tests
{
    public class PathGeneratorTests
    {
        [Theory]
        [InlineData(SlashStyle.Forward, '/')]
        [InlineData(SlashStyle.Back, '\\')]
        public void PathsUseTheChosenSlashAndTrailingSlashOnlyOnDirectories(SlashStyle style, char s)
        {
            var root = MRoot.CreateAbsolute("C:");
            var b = root.AddSubdir("a").AddSubdir("b");
            var file = b.AddSubfile("f.txt");

            var plain = new PathGenerator(style, false);
            var trailing = new PathGenerator(style, true);

            Assert.Equal($"C:{s}a{s}b{s}f.txt", plain.GeneratePathTo(file));
            // Files never get a trailing slash, whatever the flag says.
            Assert.Equal($"C:{s}a{s}b{s}f.txt", trailing.GeneratePathTo(file));
            Assert.Equal($"C:{s}a{s}b", plain.GeneratePathTo(b));
            Assert.Equal($"C:{s}a{s}b{s}", trailing.GeneratePathTo(b));
            Assert.Equal("C:", plain.GeneratePathTo(root));
            // Even a root whose name has no slash gets one appended when trailing slashes are on.
            Assert.Equal($"C:{s}", trailing.GeneratePathTo(root));
        }

        [Fact]
        public void SystemStyleUsesThePlatformSeparatorAndRelativeRootsAddNoSegment()
        {
            var s = Path.DirectorySeparatorChar;
            var root = MRoot.CreateRelative();
            var a = root.AddSubdir("a");
            // SystemIODetect resolves to Path.DirectorySeparatorChar, so the expected strings
            // adapt to the host platform.
            var gen = new PathGenerator(SlashStyle.SystemIODetect, true);

            Assert.Equal($"a{s}b.txt", gen.GeneratePathTo(a.AddSubfile("b.txt")));
            Assert.Equal($"a{s}", gen.GeneratePathTo(a));
            // A relative root has an empty name, so with trailing slashes on its path is just the
            // separator.
            Assert.Equal($"{s}", gen.GeneratePathTo(root));
            Assert.Equal("top.txt", gen.GeneratePathTo(root.AddSubfile("top.txt")));
        }

        [Fact]
        public void BranchedPathsAreBreadthFirst()
        {
            var root = MRoot.CreateAbsolute("r");
            var a = root.AddSubdir("a");
            a.AddSubdir("deep").AddSubfile("d.txt");
            a.AddSubfile("a.txt");
            root.AddSubdir("b").AddSubfile("b.txt");
            root.AddSubfile("r.txt");

            var gen = new PathGenerator(SlashStyle.Forward, true);

            // Each directory is listed before its own files, with directories taken level by level
            // in the order they were added. So r.txt comes straight after the root even though it
            // was added last, and a/deep comes after b.
            Assert.Equal(
                new[] { "r/", "r/r.txt", "r/a/", "r/a/a.txt", "r/b/", "r/b/b.txt", "r/a/deep/", "r/a/deep/d.txt" },
                gen.GenerateBranchedPaths(root));
        }

        [Fact]
        public void UrlsEscapeNamesButNotTheRoot()
        {
            var root = MRoot.CreateAbsolute("ftp://host");
            var dir = root.AddSubdir("a").AddSubdir("b c@d");
            var file = dir.AddSubfile("x#1.png");
            // Back slash style and trailing=false are both set, yet the URLs below use '/' and
            // directories end with '/'.
            var gen = new PathGenerator(SlashStyle.Back, false);

            Assert.Equal("ftp://host/a/b%20c%40d/", gen.GenerateUrl(dir));
            Assert.Equal("ftp://host/a/b%20c%40d/x%231.png", gen.GenerateUrl(file));
        }
    }
}

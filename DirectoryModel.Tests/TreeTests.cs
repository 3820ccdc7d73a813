/*
 * Checks the MRoot tree model: building it with single and batch adds, parent and root links, and
 * splitting a file name into name and extension. It also covers removal results for each argument,
 * refusal of empty file names, and CloneToRelative, which copies the whole tree under a new
 * relative root and leaves the source unchanged. PathGenerator listings are used to compare tree
 * shapes.
 */
using System.Linq;
using Xunit;

namespace DirectoryModel.Tests
{
    public class TreeTests
    {
        [Fact]
        public void BuildsAndEditsATree()
        {
            var root = MRoot.CreateAbsolute("C:");
            var dirs = root.AddSubdirs("a", "b");
            var nested = dirs[0].AddSubdir("c");
            var files = nested.AddSubfiles("x.tar.gz", "readme");
            var rootFile = root.AddSubfile(".gitignore");

            Assert.Equal(new[] { "a", "b" }, root.Subdirs.Select(d => d.Name));
            Assert.Same(root, nested.Root);
            Assert.Same(root, files[0].Root);
            // Parent can hold either a directory or the root, read through AsDir/AsRoot or Match.
            Assert.Same(dirs[0], nested.Parent.AsDir);
            Assert.Same(nested, files[0].Parent.AsDir);
            Assert.Same(root, rootFile.Parent.AsRoot);
            Assert.Equal("root", rootFile.Parent.Match(d => "dir", r => "root"));

            // The extension is split at the last dot. With no dot it is empty. A leading dot
            // leaves an empty name with "gitignore" as the extension.
            Assert.Equal("x.tar", files[0].NameWithoutExtension);
            Assert.Equal("gz", files[0].Extension);
            Assert.Equal("readme", files[1].NameWithoutExtension);
            Assert.Equal("", files[1].Extension);
            Assert.Equal("", rootFile.NameWithoutExtension);
            Assert.Equal("gitignore", rootFile.Extension);

            // Each argument gets its own result, so removing the same file twice gives true and
            // then false.
            Assert.Equal(new[] { true, false }, nested.RemoveSubfiles(files[1], files[1]));
            Assert.Equal(new[] { "x.tar.gz" }, nested.Subfiles.Select(f => f.NameWithExtension));
            // nested is a grandchild of root, so the result is false. Only direct children are
            // removed.
            Assert.Equal(new[] { false, true }, root.RemoveSubdirs(nested, dirs[1]));
            Assert.True(root.RemoveSubfile(rootFile));
            Assert.False(root.RemoveSubfile(rootFile));
            Assert.Equal(new[] { "a" }, root.Subdirs.Select(d => d.Name));
        }

        [Fact]
        public void EmptyFileNameIsRefusedAndLeavesTheBatchOut()
        {
            var root = MRoot.CreateAbsolute("r");
            Assert.Throws<System.ArgumentException>(() => root.AddSubfile(""));
            // The empty name is rejected before anything is added, so "ok.txt" is not added
            // either.
            Assert.Throws<System.ArgumentException>(() => root.AddSubfiles("ok.txt", ""));
            Assert.Empty(root.Subfiles);
        }

        [Fact]
        public void CloneToRelativeCopiesTheWholeTreeUnderANewRoot()
        {
            var root = MRoot.CreateAbsolute("site");
            var a = root.AddSubdir("a");
            a.AddSubdir("b").AddSubfile("f.txt");
            root.AddSubfile("top.txt");

            var clone = root.CloneToRelative();

            Assert.True(clone.IsRelative);
            Assert.Equal("", clone.Name);
            var gen = new PathGenerator(SlashStyle.Forward, false);
            // The clone's root name is empty, so without trailing slashes the root shows as "" and
            // its children have no prefix.
            Assert.Equal(new[] { "", "top.txt", "a", "a/b", "a/b/f.txt" }, gen.GenerateBranchedPaths(clone));
            var clonedFile = clone.Subdirs[0].Subdirs[0].Subfiles[0];
            // The cloned nodes point to the clone's root and parents, not to the source tree.
            Assert.Same(clone, clonedFile.Root);
            Assert.Same(clone.Subdirs[0].Subdirs[0], clonedFile.Parent.AsDir);
            // The source tree keeps its own structure and root links after cloning.
            Assert.Single(root.Subdirs);
            Assert.Same(root, a.Root);
        }
    }
}

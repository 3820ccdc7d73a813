using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectoryModel
{
    /// <summary>
    /// Style options for the slashes used in paths.
    /// </summary>
    public enum SlashStyle { Forward, Back, SystemIODetect }

    /// <summary>
    /// Generates string paths of various directory structures.
    /// </summary>
    public class PathGenerator
    {
        public SlashStyle SlashStyle { get; private set; }

        public bool UseTrailingDirectorySlash { get; private set; }

        private char _separatorChar;

        public PathGenerator (SlashStyle slashStyle, bool useTrailingDirectorySlash)
        {
            SlashStyle = slashStyle;
            // An enum value outside the three cases leaves the separator as '\0'.
            switch (SlashStyle)
            {
                case SlashStyle.Forward:
                    _separatorChar = '/';
                    break;

                case SlashStyle.Back:
                    _separatorChar = '\\';
                    break;

                case SlashStyle.SystemIODetect:
                    _separatorChar = System.IO.Path.DirectorySeparatorChar;
                    break;
            }

            UseTrailingDirectorySlash = useTrailingDirectorySlash;
        }


        /// <summary>
        /// Generates the file path from the root of the file,
        /// to the file itself, including the file name.
        /// </summary>
        public string GeneratePathTo(MFile file)
        {
            var resultList = new List<string>();
            resultList.Add(file.NameWithExtension);

            var parent = file.Parent;
            // Walks up through directory parents until the root is reached, collecting names
            // leaf-first.
            while (parent.AsRoot == null)
            {
                resultList.Add(parent.Name);

                parent = parent.AsDir.Parent;
            }

            // Relative roots add no segment, so with '/' a file "b.txt" in "a" under a relative
            // root gives "a/b.txt", and under absolute root "C:" gives "C:/a/b.txt".
            if (!parent.AsRoot.IsRelative)
            {
                resultList.Add(parent.AsRoot.Name);
            }

            // Names were gathered leaf-first, so reversing puts the root first.
            resultList.Reverse();
            var result = String.Join(_separatorChar.ToString(), resultList);
            return result;
        }

        /// <summary>
        /// Generates the directory path from the root of the directory,
        /// to the directory itself, including the directory name.
        /// </summary>
        public string GeneratePathTo(MDir dir)
        {
            var resultList = new List<string>();

            var parent = new DirOrRoot(dir);
            while (parent.AsRoot == null)
            {
                resultList.Add(parent.Name);

                parent = parent.AsDir.Parent;
            }

            if (!parent.AsRoot.IsRelative)
            {
                resultList.Add(parent.AsRoot.Name);
            }

            resultList.Reverse();
            var result = String.Join(_separatorChar.ToString(), resultList);
            // The trailing separator applies only to directory paths, never to file paths.
            if (UseTrailingDirectorySlash)
                result += _separatorChar;

            return result;
        }


        /// <summary>
        /// Generates the path of the root directory itself.
        /// </summary>
        public string GeneratePathTo(MRoot root)
        {
            // For a relative root the result is "" or just the separator.
            if (!UseTrailingDirectorySlash)
                return root.Name;
            
            return root.Name + _separatorChar;
        }

        /// <summary>
        /// Generates a breadth-first list of all files and directories accessable from the root directory.
        /// </summary>
        public IReadOnlyList<string> GenerateBranchedPaths(MRoot root)
        {
            var allPaths = new List<string>();

            // A queue gives breadth-first order: each directory's path, then its files, then its
            // subdirectories are queued for later levels.
            var searchQueue = new Queue<DirOrRoot>();
            searchQueue.Enqueue(new DirOrRoot(root));

            while (searchQueue.Count > 0)
            {
                var consideredDir = searchQueue.Dequeue();
                var dirPath = consideredDir.Match(
                    dir => GeneratePathTo(dir),
                    r => GeneratePathTo(r));

                allPaths.Add(dirPath);
                var files = consideredDir.AsInterface.Subfiles;
                foreach (var file in files)
                {
                    allPaths.Add(GeneratePathTo(file));
                }

                var dirs = consideredDir.AsInterface.Subdirs;
                foreach (var subDir in dirs)
                {
                    searchQueue.Enqueue(new DirOrRoot(subDir));
                }
            }

            return allPaths;
        }

        /// <summary>
        /// Generates a site-relative URL from the root to the specified directory, including a trailing
        /// '/'.
        /// </summary>
        public string GenerateUrl(MDir directory)
        {
            var resultList = new List<string>();

            var parent = new DirOrRoot(directory);
            while (parent.AsRoot == null)
            {
                // Directory and file names are percent-escaped, but the root name added below is
                // not.
                resultList.Add(Uri.EscapeDataString(parent.Name));

                parent = parent.AsDir.Parent;
            }

            resultList.Add(directory.Root.Name);
            resultList.Reverse();
            // With root "site", dirs "a" and "b c": "site/a/b%20c/". A relative root yields a
            // leading "/".
            return String.Join("/", resultList) + "/";
        }

        /// <summary>
        /// Generates a site-relative URL from the root to the specified file.
        /// </summary>
        public string GenerateUrl(MFile file)
        {
            var resultList = new List<string>();
            resultList.Add(Uri.EscapeDataString(file.NameWithExtension));

            var parent = file.Parent;
            while (parent.AsRoot == null)
            {
                resultList.Add(Uri.EscapeDataString(parent.Name));

                parent = parent.AsDir.Parent;
            }

            resultList.Add(file.Root.Name);
            resultList.Reverse();
            // Unlike the directory form, no trailing slash is added.
            return String.Join("/", resultList);
        }
    }
}

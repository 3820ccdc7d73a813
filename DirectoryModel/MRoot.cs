/*
 * Represents the top of a directory tree, which is either absolute with a name or relative with an
 * empty name. It is built only through its two factory methods and holds the first level of child
 * directories and files. Every MDir and MFile created beneath it resolves this object as its Root.
 * CloneToRelative copies the whole tree into a new relative root.
 */
using System.Collections.Generic;
using System.Linq;

namespace DirectoryModel
{
    public class MRoot : IDirectory
    {
        /// <summary>
        /// Determines whether this root directory is absolute/relative.
        /// </summary>
        public bool IsRelative { get; private set; }

        /// <summary>
        /// Gets the name of this root directory.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a read-only list of the MDirs directly contained
        /// within this directory.
        /// </summary>
        public IReadOnlyList<MDir> Subdirs { get; private set; }

        /// <summary>
        /// Gets a read-only list of the MFiles directly contained
        /// within this directory.
        /// </summary>
        public IReadOnlyList<MFile> Subfiles { get; private set; }

        private List<MDir> _subdirs = new List<MDir>();
        private List<MFile> _subfiles = new List<MFile>();

        /// <summary>
        /// The constructor is private, so a root can only be made as absolute with a given name or
        /// as relative with an empty name.
        /// </summary>
        private MRoot (string name, bool isRelative)
        {
            IsRelative = isRelative;
            Name = name;
            Subfiles = _subfiles.AsReadOnly();
            Subdirs = _subdirs.AsReadOnly();
        }

        /// <summary>
        /// Creates a new absolute root directory.
        /// </summary>
        public static MRoot CreateAbsolute (string name)
        {
            return new MRoot(name, false);
        }

        /// <summary>
        /// Creates a new relative root directory.
        /// </summary>
        public static MRoot CreateRelative ()
        {
            // A relative root gets an empty name, and PathGenerator leaves a relative root's name
            // out of the file and directory paths it builds.
            return new MRoot("", true);
        }

        public MDir AddSubdir(string name)
        {
            var dir = new MDir(this, name);
            this._subdirs.Add(dir);
            return dir;
        }

        public IList<MDir> AddSubdirs(params string[] dirs)
        {
            // All new directories are built before any are added, and the returned list is
            // separate from the internal one.
            var newSubDirs = dirs
                .Select(f => new MDir(this, f))
                .ToList();
            this._subdirs.AddRange(newSubDirs);
        
            return newSubDirs;
        }

        public MFile AddSubfile(string name)
        {
            // MFile throws ArgumentException on an empty name, which happens before the Add, so
            // nothing is added.
            var file = new MFile(this, name);
            this._subfiles.Add(file);
            return file;
        }

        public IList<MFile> AddSubfiles(params string[] files)
        {
            var newFiles = files
                .Select(f => new MFile(this, f))
                .ToList();
            this._subfiles.AddRange(newFiles);

            return newFiles;
        }

        public bool RemoveSubdir(MDir dir)
        {
            return this._subdirs.Remove(dir);
        }

        public bool[] RemoveSubdirs(params MDir[] dirs)
        {
            var succeeded = new bool[dirs.Length];
            for (int i = 0; i < dirs.Length; i++)
            {
                // Each slot matches dirs[i] and is found by reference; a directory that is not a
                // direct child gives false.
                succeeded[i] = this._subdirs.Remove(dirs[i]);
            }

            return succeeded;
        }

        public bool RemoveSubfile(MFile file)
        {
            return this._subfiles.Remove(file);
        }

        public bool[] RemoveSubfiles(params MFile[] files)
        {
            var succeeded = new bool[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                succeeded[i] = this._subfiles.Remove(files[i]);
            }

            return succeeded;
        }

        public MRoot CloneToRelative()
        {
            // The copy is always relative, so an absolute root's name is dropped while the
            // structure is kept.
            var clone = CreateRelative();

            // Cloning the children with the new root as parent makes it the Root of every copied
            // node.
            clone._subdirs.AddRange(_subdirs.Select(d => d.CloneTo(new DirOrRoot(clone))).ToList());
            clone._subfiles.AddRange(_subfiles.Select(f => f.CloneTo(new DirOrRoot(clone))).ToList());

            return clone;
        }
    }
}

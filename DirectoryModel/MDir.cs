/*
 * Holds one directory node of an in-memory tree: its name, the parent it was created under, the
 * root it belongs to, and its own ordered lists of child directories and files. Children are
 * created through the Add methods, which build each new node with this directory as its parent so
 * the node works out its own Root. Remove methods take nodes out of the child lists only. CloneTo
 * copies the whole subtree recursively beneath a different parent.
 */
using System.Collections.Generic;
using System.Linq;

namespace DirectoryModel
{
    public class MDir : IDirectory
    {
        /// <summary>
        /// The root directory that contains this directory.
        /// </summary>
        public MRoot Root { get; private set; }

        /// <summary>
        /// The direct parent of this directory.
        /// </summary>
        public DirOrRoot Parent { get; private set; }

        /// <summary>
        /// The name of this directory.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The directories directly contained in this directory.
        /// </summary>
        public IReadOnlyList<MDir> Subdirs { get; private set; }

        /// <summary>
        /// The files directly contained in this directory.
        /// </summary>
        public IReadOnlyList<MFile> Subfiles { get; private set; }

        /// <summary>
        /// Subdirs and Subfiles are read-only views over these lists, so later adds and removes
        /// show through the public properties.
        /// </summary>
        private List<MDir> _subdirs = new List<MDir>();
        private List<MFile> _subfiles = new List<MFile>();

        public MDir(DirOrRoot parent, string name)
        {
            // Root is resolved once here: a root parent is itself the Root, and a directory parent
            // passes on its own Root, so every node below a root shares the same MRoot.
            this.Root = parent.AsRoot != null ? parent.AsRoot : parent.AsDir.Root;
            this.Parent = parent;
            this.Name = name;
            this.Subfiles = this._subfiles.AsReadOnly();
            this.Subdirs = this._subdirs.AsReadOnly();
        }

        public MDir(MDir parent, string name)
            : this(new DirOrRoot(parent), name)
        {
        }

        public MDir(MRoot parent, string name)
            : this (new DirOrRoot(parent), name)
        {

        }

        public MDir AddSubdir(string name)
        {
            var dir = new MDir(this, name);
            this._subdirs.Add(dir);
            return dir;
        }

        public IList<MDir> AddSubdirs(params string[] dirs)
        {
            // The new nodes are built into a separate list before AddRange, so the caller gets
            // exactly the added instances without gaining access to the internal list.
            var newSubDirs = dirs
                .Select(f => new MDir(this, f))
                .ToList();
            this._subdirs.AddRange(newSubDirs);

            return newSubDirs;
        }

        public MFile AddSubfile(string name)
        {
            var file = new MFile(this, name);
            this._subfiles.Add(file);
            return file;
        }

        public IList<MFile> AddSubfiles(params string[] files)
        {
            // MFile rejects an empty name, and ToList runs before AddRange, so one empty name
            // throws and none of the files are added.
            var newFiles = files
                .Select(f => new MFile(this, f))
                .ToList();
            this._subfiles.AddRange(newFiles);

            return newFiles;
        }

        public bool RemoveSubdir(MDir dir)
        {
            // MDir defines no Equals override, so this matches by reference, removes only the
            // first match and returns false if the directory is not a child here.
            return this._subdirs.Remove(dir);
        }

        public bool[] RemoveSubdirs(params MDir[] dirs)
        {
            var succeeded = new bool[dirs.Length];
            for (int i = 0; i < dirs.Length; i++)
            {
                // Each slot reports the matching argument; passing the same child twice gives true
                // and then false.
                succeeded[i] = this._subdirs.Remove(dirs[i]);
            }

            return succeeded;
        }

        public bool RemoveSubfile (MFile file)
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

        public MDir CloneTo(DirOrRoot newParent)
        {
            var clone = new MDir(newParent, Name);

            // Each child is cloned with the new copy as its parent, so every copied node takes its
            // Root from newParent rather than from the source tree.
            clone._subdirs.AddRange(Subdirs.Select(s => s.CloneTo(new DirOrRoot(clone))).ToList());
            clone._subfiles.AddRange(Subfiles.Select(f => f.CloneTo(new DirOrRoot(clone))).ToList());

            return clone;
        }
    }
}

using System;

namespace DirectoryModel
{
    /// <summary>
    /// Tagged union representing a selection of, in direct order: 
    /// MDir subdirectory
    /// MRoot root
    /// </summary>
    public class DirOrRoot
    {
        public MDir AsDir { get; private set; }
        public MRoot AsRoot { get; private set; }
        public IDirectory AsInterface { get; private set; }

        /// <summary>
        /// Exactly one of AsDir and AsRoot is set, so if AsRoot is null this reads AsDir, which is
        /// never null at that point.
        /// </summary>
        public string Name
        {
            get
            {
                if (AsRoot != null)
                    return AsRoot.Name;

                return AsDir.Name;
            }
        }

        public DirOrRoot(MDir dir)
        {
            if (dir == null)
                throw new ArgumentNullException("dir");

            AsDir = dir;
            AsRoot = null;
            // AsInterface always holds the same object as whichever of AsDir or AsRoot is set, so
            // callers can reach Subdirs and Subfiles without matching.
            AsInterface = dir;
        }

        public DirOrRoot(MRoot root)
        {
            if (root == null)
                throw new ArgumentNullException("root");

            AsRoot = root;
            AsDir = null;
            AsInterface = root;
        }

        /// <summary>
        /// Evaluates the result by running one of two continuation functions.
        /// </summary>
        /// <typeparam name="T">The type of the return value for both continuations</typeparam>
        /// <param name="whenDir">The function ran when this object is an MDir</param>
        /// <param name="whenRoot">The function ran when this object is an MRoot</param>
        public T Match<T>(Func<MDir, T> whenDir, Func<MRoot, T> whenRoot)
        {
            // A root-wrapping instance always has AsDir null, so whenRoot runs exactly when AsRoot
            // is set.
            if (AsDir != null)
                return whenDir(AsDir);

            return whenRoot(AsRoot);
        }
    }
}

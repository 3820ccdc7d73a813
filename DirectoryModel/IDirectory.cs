using System.Collections.Generic;

namespace DirectoryModel
{
    /// <summary>
    /// An interface for a directory that contains some 
    /// number of subfiles and subdirectories.
    /// </summary>
    public interface IDirectory
    {
        /// <summary>
        /// Both MDir and MRoot expose live read-only views of their child lists here.
        /// </summary>
        IReadOnlyList<MDir> Subdirs { get; }

        IReadOnlyList<MFile> Subfiles { get; }

        MDir AddSubdir(string name);

        IList<MDir> AddSubdirs(params string[] dirs);

        MFile AddSubfile(string name);

        IList<MFile> AddSubfiles(params string[] files);

        /// <summary>
        /// Removal returns false when the node is not a direct child; batch forms return one result
        /// per argument, in order.
        /// </summary>
        bool RemoveSubdir(MDir dir);

        bool[] RemoveSubdirs(params MDir[] dirs);

        bool RemoveSubfile(MFile file);

        bool[] RemoveSubfiles(params MFile[] files);
    }
}

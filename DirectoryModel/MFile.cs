using System;

namespace DirectoryModel
{
    /// <summary>
    /// A file node whose name is split at the last '.' into name and extension when it is built.
    /// </summary>
    public class MFile
    {
        /// <summary>
        /// The root directory that contains this file (through either direct parenting
        /// within a directory, or through a direct parent root).
        /// </summary>
        public MRoot Root { get; private set; }

        /// <summary>
        /// The directory that directly parents this file. Note that this may be a root
        /// directory.
        /// </summary>
        public DirOrRoot Parent { get; private set; }

        /// <summary>
        /// The name of this file without the extension.
        /// </summary>
        public string NameWithoutExtension { get; private set; }

        /// <summary>
        /// The name of this file, including the extension.
        /// </summary>
        public string NameWithExtension { get; private set; }

        /// <summary>
        /// The extension of this file.
        /// </summary>
        public string Extension { get; private set; }

        public MFile(DirOrRoot parent, string name)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Only the empty string is rejected here; a null name gets past this check and fails
            // at LastIndexOf below.
            if (name == "")
                throw new ArgumentException("PFile name can not be empty.", "name");

            this.Root = parent.Match(
                dir => dir.Root,
                root => root);

            this.Parent = parent;
            this.NameWithExtension = name;

            // Splits at the last dot: "a.tar.gz" gives "a.tar" and "gz", ".gitignore" gives "" and
            // "gitignore", and "readme." gives "readme" and "".
            var extensionStartIndex = name.LastIndexOf('.');
            if (extensionStartIndex == -1)
            {
                this.NameWithoutExtension = name;
                this.Extension = "";
            }
            else
            {
                this.NameWithoutExtension = name.Substring(0, extensionStartIndex);
                this.Extension = name.Substring(extensionStartIndex + 1);
            }
        }

        public MFile(MDir parent, string name)
            : this(new DirOrRoot(parent), name)
        {
        }

        public MFile(MRoot parent, string name)
            : this(new DirOrRoot(parent), name)
        {
        }

        /// <summary>
        /// Only the name is copied; Root and Parent come from newParent, and the result is not
        /// added to newParent's file list.
        /// </summary>
        public MFile CloneTo(DirOrRoot newParent)
        {
            return new MFile(newParent, NameWithExtension);
        }
    }
}

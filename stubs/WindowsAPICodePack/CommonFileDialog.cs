// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, which no package registry here serves.
// It holds only the members that ChoosePathPage calls. There is no Windows shell folder picker
// behind it, so IsPlatformSupported is false and callers fall back to another dialog.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
    }

    public abstract class CommonFileDialog
    {
        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public string FileName { get; protected set; }

        public CommonFileDialogResult ShowDialog()
        {
            throw new PlatformNotSupportedException("The Windows shell file dialog is not available.");
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }
    }
}

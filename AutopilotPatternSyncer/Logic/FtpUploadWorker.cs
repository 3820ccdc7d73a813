/*
 * Runs the upload stage on a background thread. It connects with the login's FTP credentials and
 * rejects an email that is too long or equal to "..". The email is encoded into a folder name, and
 * any existing remote folder with that name is fully expanded and deleted. The import output
 * folder is then uploaded into it. Progress events from the server object are relayed as
 * percentages with an FtpProgress state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace AutopilotPatternSyncer.Logic
{
    public class FtpUploadWorker : BackgroundWorker
    {
        private FtpServerAbstraction _server;

        public FtpUploadWorker()
        {
            // Required for ReportProgress calls to be allowed.
            WorkerReportsProgress = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            var args = (FtpUploadWorkerArgs)e.Argument;

            _server = new FtpServerAbstraction(args.LoginContext.FtpHost, args.LoginContext.FtpLogin, args.LoginContext.FtpPassword);

            if (UserEmail.CheckTooLong(args.LoginContext.Email))
            {
                throw new ArgumentException("Email too long");
            }
            // A ".." folder name would point the upload and deletion at the parent of the user
            // folders.
            if (args.LoginContext.Email == "..") //Important not to allow relative navigation to other users!
            {
                throw new ArgumentException("Invalid email");
            }

            //Remote FTP shall be composed of folders named after email addresses.
            string safeEmail = UserEmail.EncodeToFilename(args.LoginContext.Email);

            var root = _server.GetRoot(); //sans slash
            _server.ExpandOneLevel(new DirectoryModel.DirOrRoot(root));

            var existingUserFolder = root.Subdirs.FirstOrDefault(dir => dir.Name.Equals(safeEmail));
            if (existingUserFolder != null)
            {
                // RemoveDirectory only deletes what the tree holds, so the folder must be fully
                // expanded first.
                _server.ExpandFullTree(new DirectoryModel.DirOrRoot(existingUserFolder));
                _server.RemoveDirectory(existingUserFolder);
            }

            _server.UploadProgressChanged += server_UploadProgressChanged;
            _server.UploadLocalDirectoryContents(new DirectoryInfo(args.ImportPaths.Out), safeEmail);

            // Raises any DoWork handlers after the upload finishes.
            base.OnDoWork(e);
        }

        private void server_UploadProgressChanged(object sender, EventArgs e)
        {
            // For example, 3 of 12 files gives 25 percent. The event only fires inside the
            // per-file loop, so UploadMax is at least 1 here.
            ReportProgress(100 * _server.UploadProgress / _server.UploadMax, new FtpProgress(_server.UploadProgress, _server.UploadMax));
        }
    }
}

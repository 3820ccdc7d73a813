/*
 * Wraps FtpWebRequest calls against one host and credentials to list, delete, create and upload.
 * Listings are parsed into FtpFileInfo and can be loaded into a DirectoryModel tree one level at a
 * time or as a full tree. Recursive deletion removes the contents before the folder itself, and it
 * only deletes entries already present in the tree, so expand the tree first. Uploading walks a
 * local folder, creating remote folders and storing files. It raises UploadProgressChanged with
 * UploadProgress and UploadMax updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Controls;

namespace AutopilotPatternSyncer.Logic
{
    public class FtpServerAbstraction
    {
        /// <summary>
        /// Applied to every request: 200 seconds.
        /// </summary>
        private const int RequestTimeoutMilliseconds = 200000;

        private string _host;
        private string _username;
        private string _password;

        public int UploadProgress { get; private set; }
        public int UploadMax { get; private set; }

        public event EventHandler UploadProgressChanged;

        public FtpServerAbstraction(string host, string username, string password)
        {
            _host = host;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Escapes each segment separately so the slashes survive, e.g. "a b/c" becomes "a%20b/c".
        /// </summary>
        private string EscapeFileNames(string name)
        {
            var dirs = name.Split('/');
            var escaped = dirs.Select(part => Uri.EscapeDataString(part));
            return String.Join("/", escaped);
        }

        public void Delete(DirectoryModel.MDir dir)
        {
            var gen = new DirectoryModel.PathGenerator(DirectoryModel.SlashStyle.Forward, true);
            string url = gen.GenerateUrl(dir);
            Delete(url);
        }

        public void Delete(DirectoryModel.MFile file)
        {
            var gen = new DirectoryModel.PathGenerator(DirectoryModel.SlashStyle.Forward, true);
            string url = gen.GenerateUrl(file);
            Delete(url);
        }

        private void Delete(string url)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            // The path generator marks directories with a trailing slash. That slash selects RMD,
            // and any other URL gets DELE.
            request.Method = (url.EndsWith("/")) ? "RMD" : "DELE";
            request.Credentials = new NetworkCredential(_username, _password);
            request.Timeout = RequestTimeoutMilliseconds;

            try
            {
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Console.WriteLine(response.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                // Any failure whose message mentions 550 counts as success, because the item is
                // already absent. Other exceptions are rethrown.
                if (!ex.Message.Contains("550"))
                    throw ex;

                return; //Kludge: if it does not exist, removal is achieved.
            }
        }

        public IEnumerable<string> RequestTopLevelDirectoryNames()
        {
            var topLevelDirectoryInfos = ListDirectoryAbsolute(_host);
            return from i in topLevelDirectoryInfos where i.ObjectType == ObjectType.Directory select i.Name;
        }

        public IReadOnlyList<DirectoryModel.MDir> RequestTopLevelDirectories()
        {
            // Listed directories are added under a fresh root, and files are ignored.
            var root = DirectoryModel.MRoot.CreateAbsolute(_host);
            var topLevelDirectoryInfos = ListDirectoryAbsolute(_host);

            foreach (var info in topLevelDirectoryInfos)
            {
                if (info.ObjectType == ObjectType.Directory)
                    root.AddSubdir(info.Name);
            }

            return root.Subdirs;
        }

        public DirectoryModel.MRoot GetRoot()
        {
            return DirectoryModel.MRoot.CreateAbsolute(_host);
        }


        public void ExpandOneLevel(DirectoryModel.DirOrRoot d)
        {
            var pathGen = new DirectoryModel.PathGenerator(DirectoryModel.SlashStyle.Forward, true);
            // A root is addressed by its name plus a slash, and a directory by its generated URL.
            string url = d.Match(
                    dir => pathGen.GenerateUrl(dir),
                    r => r.Name + "/"
                );
            var dirsAndFiles = ListDirectoryAbsolute(url);

            foreach (var info in dirsAndFiles)
            {
                if (info.ObjectType == ObjectType.Directory)
                {
                    d.AsInterface.AddSubdir(info.Name);
                }
                else
                {
                    d.AsInterface.AddSubfile(info.Name);
                }
            }
        }

        public void ExpandFullTree(DirectoryModel.DirOrRoot d)
        {
            var pathGen = new DirectoryModel.PathGenerator(DirectoryModel.SlashStyle.Forward, true);
            // Breadth-first: each added subdirectory is queued, so the whole tree is listed one
            // LIST request per directory.
            var toExpand = new Queue<DirectoryModel.DirOrRoot>();
            toExpand.Enqueue(d);

            while (toExpand.Count > 0)
            {
                var curDir = toExpand.Dequeue();

                string url = curDir.Match(
                    dir => pathGen.GenerateUrl(dir),
                    r => r.Name + "/"
                );
                var dirsAndFiles = ListDirectoryAbsolute(url);

                foreach (var info in dirsAndFiles)
                {
                    if (info.ObjectType == ObjectType.Directory)
                    {
                        var subDir = curDir.AsInterface.AddSubdir(info.Name);
                        toExpand.Enqueue(new DirectoryModel.DirOrRoot(subDir));
                    }
                    else
                    {
                        curDir.AsInterface.AddSubfile(info.Name);
                    }
                }
            }
        }

        public IList<FtpFileInfo> ListDirectoryAbsolute(string url)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = "LIST";
            request.Credentials = new NetworkCredential(_username, _password);
            request.Timeout = RequestTimeoutMilliseconds;

            Console.WriteLine("In ListDirectoryAbsolute");
            Console.WriteLine(_username);
            Console.WriteLine(url);

            IList<FtpFileInfo> list;

            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                using (StreamReader textReader = new StreamReader(response.GetResponseStream()))
                {
                    string responseString = textReader.ReadToEnd();

                    list = FtpFileInfo.ListFromUnixLs(responseString);
                }
            }

            return list;
        }

        /// <summary>
        /// Depth-first: subfolders are removed before files, and the folder itself comes last,
        /// because RMD needs an empty directory.
        /// </summary>
        public void RemoveDirectory(DirectoryModel.MDir selectedDirectory)
        {
            foreach (var dir in selectedDirectory.Subdirs)
            {
                RemoveDirectory(dir);
            }

            foreach (var file in selectedDirectory.Subfiles)
            {
                Delete(file);
            }

            Delete(selectedDirectory);
        }

        public void MakeDirectory(string relativeServerPath)
        {
            string escapedDir = EscapeFileNames(relativeServerPath);
            // An empty remote path is not guarded here and still yields a URL ending in a slash.
            string url = string.Format("{0}/{1}", _host, escapedDir);
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = "MKD";
            request.Credentials = new NetworkCredential(_username, _password);
            request.Timeout = RequestTimeoutMilliseconds;

            Console.WriteLine("In MakeDirectory");
            Console.WriteLine(_username);
            Console.WriteLine(relativeServerPath);

            using (var resp = (FtpWebResponse)request.GetResponse())
            {
                Console.WriteLine(resp.StatusCode);
                Console.WriteLine(resp.StatusDescription);
            }
        }

        public void UploadFile(string localFullName, string relativeServerPath)
        {
            // The whole path is escaped as one string, so its slashes are escaped too, unlike in
            // MakeDirectory.
            string escapedName = Uri.EscapeDataString(relativeServerPath);

            string url = string.Format("{0}/{1}", _host, escapedName);

            // The whole file is read into memory and sent with a known ContentLength.
            FileStream reader = File.OpenRead(localFullName);
            var fileBytes = new byte[reader.Length];
            reader.Read(fileBytes, 0, (int)reader.Length);
            reader.Close();

            var request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = "STOR";
            request.Credentials = new NetworkCredential(_username, _password);
            request.ContentLength = fileBytes.Length;
            request.Timeout = RequestTimeoutMilliseconds;

            // The body must be written and closed before GetResponse, which completes the STOR.
            Stream requestWriter = request.GetRequestStream();
            requestWriter.Write(fileBytes, 0, fileBytes.Length);
            requestWriter.Close();

            Console.WriteLine("In UploadFile");
            Console.WriteLine(_username);
            Console.WriteLine(localFullName);
            Console.WriteLine(relativeServerPath);

            using (var resp = (FtpWebResponse)request.GetResponse())
            {
                Console.WriteLine(resp.StatusCode);
                Console.WriteLine(resp.StatusDescription);
            }
        }

        public void UploadLocalDirectoryContents(DirectoryInfo localDir, string remoteDir)
        {
            if (!localDir.Exists)
                throw new IOException("Directory to upload does not exist");

            // Counts files in the whole subtree. The recursive call below recounts for its own
            // subtree and restarts UploadProgress at zero.
            UploadMax = localDir.GetFiles("*", SearchOption.AllDirectories).Length;
            UploadProgress = 0;

            // An empty remote path uploads into the host root without issuing MKD.
            if (remoteDir != "")
            {
                MakeDirectory(remoteDir);
            }

            foreach (var file in localDir.EnumerateFiles())
            {
                // The count is raised before the upload, so the event reports the file about to be
                // sent, e.g. 1 of 5 for the first file.
                UploadProgress++;
                if (UploadProgressChanged != null)
                {
                    UploadProgressChanged(this, new EventArgs());
                }

                string path = string.Format("{0}/{1}", remoteDir, file.Name);
                UploadFile(file.FullName, path);
            }

            foreach (var subDir in localDir.EnumerateDirectories())
            {
                string path = string.Format("{0}/{1}", remoteDir, subDir.Name);
                UploadLocalDirectoryContents(subDir, path);
            }
        }
    }
}

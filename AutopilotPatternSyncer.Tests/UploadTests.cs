/*
 * Runs FtpUploadWorker against a local FTP server started once for the whole test class, with the
 * uploaded tree read straight from the server's root folder. Each test makes a fresh output folder
 * with named files through Output, uploads it under an email login, and then inspects the per-user
 * folder on disk. A refused email must surface as an ArgumentException from the worker, with the
 * server root left untouched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using AutopilotPatternSyncer.Logic;
using Xunit;

namespace AutopilotPatternSyncer.Tests
{
    /// <summary>
    /// Debian's pyftpdlib serving a temporary folder at ftp://127.0.0.1 (port 21), anonymous with
    /// write access, for the length of the upload tests.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly string Root = TestFiles.NewFolder();
        readonly Process _process;

        public FtpServer()
        {
            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -w -d " + Root)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });
            // The redirected output is drained asynchronously so that full pipe buffers cannot
            // stall the server.
            _process.BeginErrorReadLine();
            _process.BeginOutputReadLine();
            // The server is polled until it accepts a TCP connection, for at most 10 seconds.
            Assert.True(SpinWait.SpinUntil(Accepts, 10000), "the FTP server did not start");
        }

        static bool Accepts()
        {
            try
            {
                using (var client = new TcpClient("127.0.0.1", 21)) return true;
            }
            catch (SocketException)
            {
                // The short pause paces the SpinWait retries while the port is not yet listening.
                Thread.Sleep(100);
                return false;
            }
        }

        public void Dispose()
        {
            // Killing the server ends it for the whole class. WaitForExit makes sure port 21 is
            // released before the next run.
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit create one FtpServer for all tests here, so they share the same
    /// server root.
    /// </summary>
    public class UploadTests : IClassFixture<FtpServer>
    {
        readonly FtpServer _server;

        public UploadTests(FtpServer server)
        {
            _server = server;
        }

        static ImportPaths Output(params string[] files)
        {
            var output = TestFiles.NewFolder();
            foreach (var file in files)
                File.WriteAllText(Path.Combine(output, file), file + " of " + output);
            // The install folder is a fresh empty one. Only the output folder matters for
            // uploading.
            return new ImportPaths(TestFiles.NewFolder(), output);
        }

        static Exception Upload(ImportPaths paths, string email)
        {
            return TestFiles.Run(new FtpUploadWorker(), new FtpUploadWorkerArgs(paths, LoginInformation.Localhost(email)));
        }

        [Fact]
        public void UploadReplacesTheUsersEarlierFolder()
        {
            // The expected folder name is the login email in lower case.
            var userFolder = Path.Combine(_server.Root, "mixed.case@example.com");
            Assert.Null(Upload(Output("old.png", "tags.txt"), "Mixed.Case@Example.com"));
            Assert.True(File.Exists(Path.Combine(userFolder, "old.png")));
            // A nested folder is added by hand to check that the next upload removes subfolders
            // too.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(userFolder, "nested")).FullName, "x.png"), "x");

            var second = Output("a b.png", "tags.txt");
            Assert.Null(Upload(second, "Mixed.Case@Example.com"));

            Assert.Empty(Directory.GetDirectories(userFolder));
            Assert.Equal(new[] { "a b.png", "tags.txt" }, Directory.GetFiles(userFolder).Select(Path.GetFileName).OrderBy(n => n));
            // Matching content shows the file came from the second upload and was not kept from
            // the first.
            Assert.Equal(File.ReadAllText(Path.Combine(second.Out, "tags.txt")), File.ReadAllText(Path.Combine(userFolder, "tags.txt")));
        }

        [Theory]
        [InlineData("abcdefghij.abcdefghij.abcdefghij@abcd.com")]
        [InlineData("..")]
        public void RefusedEmailsFailBeforeAnythingReachesTheServer(string email)
        {
            // Both emails must be refused. The first has 41 characters, over the 40 limit.
            var before = Directory.GetFileSystemEntries(_server.Root);

            Assert.IsType<ArgumentException>(Upload(Output("a.png"), email));
            // An unchanged root listing shows that nothing was created on the server before the
            // refusal.
            Assert.Equal(before, Directory.GetFileSystemEntries(_server.Root));
        }
    }
}

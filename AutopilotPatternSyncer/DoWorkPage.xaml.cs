/*
 * Runs the import and then the FTP upload in sequence, and shows their combined progress on one
 * bar. BeginWork starts an ImportWorker. When it completes, its handler starts an FtpUploadWorker
 * using the ImportPaths and LoginInformation stored by BeginWork. The bar runs 0 to 50 for the
 * import and 50 to 100 for the upload. If either worker fails, Error is set and WorkDone is raised
 * at once. On success the Done button is enabled, and pressing it raises WorkDone with Error left
 * null.
 */
using AutopilotPatternSyncer.Logic;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutopilotPatternSyncer
{
    /// <summary>
    /// Interaction logic for DoWorkPage.xaml
    /// </summary>
    public partial class DoWorkPage : Page
    {
        public event EventHandler WorkDone;

        /// <summary>
        /// Listeners check this after WorkDone: null means success, otherwise it holds the
        /// exception of whichever stage failed.
        /// </summary>
        public Exception Error;

        ImportPaths _importPaths;
        LoginInformation _loginInfo;

        public System.Windows.Input.ICommand NextPage { get; private set; }

        public DoWorkPage()
        {
            InitializeComponent();

            doneButton.IsEnabled = false;

            doneButton.Click += (sender, e) =>
            {
                if (WorkDone != null)
                {
                    WorkDone(this, new EventArgs());
                }
            };
        }

        /// <summary>
        /// Storing the fields after starting the worker is fine here. RunWorkerCompleted is posted
        /// back to the calling thread's context, so it cannot read them before this method returns.
        /// </summary>
        public void BeginWork(ImportPaths importPaths, LoginInformation loginInfo)
        {
            var worker = new ImportWorker();

            worker.ProgressChanged += importWorker_ProgressChanged;
            worker.RunWorkerCompleted += importWorker_RunWorkerCompleted;

            worker.RunWorkerAsync(importPaths);

            _importPaths = importPaths;
            _loginInfo = loginInfo;
        }

        private void importWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var prog = (ImportProgress)e.UserState;

            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            // The import fills the first half of the bar, e.g. 80 percent import gives a value of
            // 40.
            progressBar.Value = e.ProgressPercentage / 2;
            progressLabel.Content = prog.ProgressText;
        }

        private void importWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Error = e.Error;

                if (WorkDone != null)
                {
                    WorkDone(this, new EventArgs());
                }

                return;
            }

            progressLabel.Content = "Removing old pngs...";

            var worker = new FtpUploadWorker();

            worker.ProgressChanged += uploadWorker_ProgressChanged;

            // If building the upload arguments throws, the exception is only written to the
            // console. WorkDone is then not raised and the Done button stays disabled.
            try
            {
                var args = new FtpUploadWorkerArgs(_importPaths, _loginInfo);

                worker.RunWorkerCompleted += uploadWorker_RunWorkerCompleted;
                worker.RunWorkerAsync(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void uploadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var prog = e.UserState as FtpProgress;

            // The upload fills the second half, e.g. 60 percent upload gives 50 + 30 = 80.
            progressBar.Value = 50 + e.ProgressPercentage / 2;

            progressLabel.Content = prog.ProgressText;
        }

        private void uploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Error = e.Error;

                if (WorkDone != null)
                {
                    WorkDone(this, new EventArgs());
                }

                return;
            }

            progressLabel.Content = "Success!";
            doneButton.IsEnabled = true;
        }
    }
}

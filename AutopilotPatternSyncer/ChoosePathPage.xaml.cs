/*
 * Lets the user pick the Autopilot or Mach3 folder to import from, and raises PathChosen when they
 * press OK. When the page loads it proposes a detected installation folder. Each change to the
 * text box, typed or set by the browse dialog, re-runs both directory checks. That result enables
 * or disables the OK button and swaps the status icon. Read ThePath only after PathChosen, since
 * it returns whatever the text box holds at that moment.
 */
using AutopilotPatternSyncer.Logic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AutopilotPatternSyncer
{
    /// <summary>
    /// Interaction logic for ChoosePathPage.xaml
    /// </summary>
    public partial class ChoosePathPage : Page

    {
        public string ThePath
        {
            get
            {
                return pathTextBox.Text;
            }
        }

        public event EventHandler PathChosen;

        /// <summary>
        /// The OK button's enabled state serves as the storage for this flag. Setting it also swaps
        /// the icon, so the button and the icon always agree.
        /// </summary>
        private bool TextboxPathValid
        {
            get
            {
                return okButton.IsEnabled;
            }
            set
            {
                okButton.IsEnabled = value;
                Uri imgUri;

                if (value)
                {
                    imgUri = new Uri("/AutopilotPatternSyncer;component/IconOK.png", UriKind.Relative);
                }
                else
                {
                    imgUri = new Uri("/AutopilotPatternSyncer;component/IconX.png", UriKind.Relative);
                }

                // A new BitmapImage is built on every set, including when the value has not
                // changed.
                checkbox.Source = new BitmapImage(imgUri);
            }
        }

        public ChoosePathPage()
        {
            InitializeComponent();

            this.Loaded += ChoosePathPage_Loaded;
            pathTextBox.TextChanged += pathTextBox_TextChanged;
            browseButton.Click += browseButton_Click;

            //Event forwarding.
            okButton.Click += (sender, e) =>
            {
                // PathChosen carries no path; handlers read ThePath from the sender.
                if (PathChosen != null)
                {
                    PathChosen(this, new EventArgs());
                }
            };
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            // The Vista-style folder picker is used where the platform supports it. Otherwise the
            // Windows Forms folder browser is used. Both paths only write to the text box, so
            // validation still runs through TextChanged.
            if (Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialog.IsPlatformSupported)
            {
                Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult result = dialog.ShowDialog();

                if (result == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    pathTextBox.Text = dialog.FileName;
                }
            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog browserDialog = new System.Windows.Forms.FolderBrowserDialog();
                var browserResult = browserDialog.ShowDialog();
                if (browserResult == System.Windows.Forms.DialogResult.OK)
                {
                    pathTextBox.Text = browserDialog.SelectedPath;
                }
            }
        }

        private void ChoosePathPage_Loaded(object sender, RoutedEventArgs e)
        {
            string autopilotPath = ImportPaths.GetStandardAutopilotPath();
            string mach3Path = ImportPaths.GetStandardMach3Path();

            const string messageWithInstallation = "An Autopilot installation was detected at \"{0}\". Press next to use its tag and pattern files, or press browse to manually select an installation folder.";
            const string messageWithoutInstallation = "\n\nNo Autopilot installation was detected. Press browse to manually select your Autopilot folder.";

            bool autopilotValid = ImportPaths.ValidateAutopilotDirectory(autopilotPath);
            bool mach3Valid = ImportPaths.ValidateMach3Directory(mach3Path);

            // A valid Mach3 folder takes priority over a valid Autopilot folder. If both are
            // detected, the Mach3 path is the one proposed.
            if (mach3Valid)
            {
                helpText.Text = string.Format(messageWithInstallation, mach3Path);
                pathTextBox.Text = mach3Path;
            }
            else if (autopilotValid)
            {
                helpText.Text = string.Format(messageWithInstallation, autopilotPath);
                pathTextBox.Text = autopilotPath;
            }
            else
            {
                helpText.Text = string.Format(messageWithoutInstallation, mach3Path);
                pathTextBox.Text = "";
            }

            // Needed even though setting Text raises TextChanged, because that handler may already
            // have run or been skipped when the text did not change. This call fixes the button
            // state after load in every branch.
            TextboxPathValid = ImportPaths.ValidateAutopilotDirectory(pathTextBox.Text) || ImportPaths.ValidateMach3Directory(pathTextBox.Text);
        }

        void pathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextboxPathValid = ImportPaths.ValidateAutopilotDirectory(pathTextBox.Text) || ImportPaths.ValidateMach3Directory(pathTextBox.Text);
        }
    }
}

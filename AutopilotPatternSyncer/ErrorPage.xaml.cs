/*
 * Displays an error message, which callers set through ErrorText.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutopilotPatternSyncer
{
    /// <summary>
    /// Interaction logic for ErrorPage.xaml
    /// </summary>
    public partial class ErrorPage : Page
    {
        public string ErrorText
        {
            get { return errorLabel.Text; }
            set { errorLabel.Text = value; }
        }

        public ErrorPage()
        {
            InitializeComponent();
        }
    }
}

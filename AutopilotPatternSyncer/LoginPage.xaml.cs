/*
 * Keeps the login button disabled until the email text passes UserEmail.Validate, rechecked on
 * each edit. Clicking raises LoggedIn, and LoginEmail reads the box's current text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AutopilotPatternSyncer.Logic;

namespace AutopilotPatternSyncer
{
	/// <summary>
	/// Interaction logic for LoginPage.xaml
	/// </summary>
	public partial class LoginPage : Page
	{
		public event EventHandler LoggedIn;
		public string LoginEmail { get { return emailTextBox.Text; } }

		public LoginPage()
		{
			InitializeComponent();
			loginButton.IsEnabled = false;
			emailTextBox.TextChanged += emailTextBox_TextChanged;
		}

		private void emailTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			loginButton.IsEnabled = UserEmail.Validate(emailTextBox.Text);
		}

		private void loginButton_Click(object sender, RoutedEventArgs e)
		{
			LoggedIn?.Invoke(this, new EventArgs());
		}
	}
}

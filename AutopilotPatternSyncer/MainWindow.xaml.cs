/*
 * Steps through login, path choice and the work page inside one frame. The chosen path and the
 * login email start the work, with output sent to a randomly named folder under the system temp
 * path. When work ends, that folder is deleted, then the app quits on success or shows the error
 * message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using System.Reflection;
using AutopilotPatternSyncer.Logic;

namespace AutopilotPatternSyncer
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		LoginPage _loginPage;
		ChoosePathPage _choosePathPage;
		DoWorkPage _doWorkPage;

		string _tempDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());

		public MainWindow()
		{
			InitializeComponent();

			Title = "Autopilot Pattern Syncer v" + Assembly.GetExecutingAssembly().GetName().Version.ToString();

			_loginPage = new LoginPage();
			_choosePathPage = new ChoosePathPage();
			_doWorkPage = new DoWorkPage();

			frame.Content = _loginPage;
			_loginPage.LoggedIn += (sender, e) =>
			{
				frame.Content = _choosePathPage;
			};
			_choosePathPage.PathChosen += (sender, e) =>
			{
				frame.Content = _doWorkPage;
				_doWorkPage.WorkDone += _doWorkPage_WorkDone;
				_doWorkPage.BeginWork(new ImportPaths(_choosePathPage.ThePath, _tempDirectory),
					LoginInformation.LansatoDesigner(_loginPage.LoginEmail));
			};
		}

		private void _doWorkPage_WorkDone(object sender, EventArgs e)
		{
			// The recursive delete removes the folder together with anything written into it.
			if(Directory.Exists(_tempDirectory))
			{
				Directory.Delete(_tempDirectory, true);
			}

			if(_doWorkPage.Error == null)
			{
				App.Current.Shutdown();
			}
			else
			{
				var msgFormat = "An error occurred:\n\n {0}";
				var msg = string.Format(msgFormat, _doWorkPage.Error.Message);
				var page = new ErrorPage();
				page.ErrorText = msg;
				frame.Content = page;
			}
		}
	}
}

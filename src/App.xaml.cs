using System;
using System.Windows;

namespace HelpSystem
{
	/// <summary>
	/// Starts one viewer. A later launch hands its arguments to the running viewer and exits.
	/// </summary>
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			if (!OneInstance.IsFirstInstance())
			{
				OneInstance.ShowFirstInstance(e.Args);
				Shutdown();
				return;
			}
			// Arguments have the form key=value; the key "topic" is matched as
			// MainWindow.RedirectTreeTopic matches it.
			string strTopic = null;
			foreach (string arg in e.Args)
			{
				int index = arg.IndexOf("=");
				if (index != -1 && String.Compare("topic", arg.Substring(0, index), StringComparison.OrdinalIgnoreCase) == 0)
				{
					strTopic = arg.Substring(index + 1);
				}
			}
			new MainWindow(strTopic).Show();
		}
	}
}

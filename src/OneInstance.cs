using System;
using System.IO;
using System.Threading;

namespace HelpSystem
{
	/// <summary>
	/// Keeps one viewer running. A second launch writes its arguments to the file that
	/// MainWindow.RedirectTreeTopic reads and tells the first one to show itself.
	/// </summary>
	internal static class OneInstance
	{
		public static readonly int WmShowfirstinstance = NativeMethods.RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|HelpSystem");
		// Held for the life of the process so that the mutex stays owned.
		private static Mutex mutex;

		public static bool IsFirstInstance()
		{
			mutex = new Mutex(true, "HelpSystem.OneInstance", out bool createdNew);
			return createdNew;
		}

		public static void ShowFirstInstance(string[] args)
		{
			string file = System.Environment.GetEnvironmentVariable("TEMP") + "\\zwhelpargs.txt";
			File.WriteAllLines(file, args);
			NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, WmShowfirstinstance, IntPtr.Zero, IntPtr.Zero);
		}
	}
}

/*
 * Declares the user32 calls used to read and set window data and to signal between processes.
 */
using System;
using System.Runtime.InteropServices;

namespace HelpSystem
{
	/// <summary>
	/// The user32 calls of MainWindow and OneInstance.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Posting to this handle reaches every top-level window, so a second launch needs no
		/// handle of the first.
		/// </summary>
		public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int RegisterWindowMessage(string lpString);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}

// Stand-in for the Microsoft.mshtml interop assembly, which no package registry serves. It
// declares only the members that MainWindow.OnDocumentComplete calls. Each interface carries
// the interface id of the browser's own, so on Windows the WebBrowser's document answers it
// through IDispatch, by member name.
using System.Runtime.InteropServices;

namespace mshtml
{
	[ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLDocument2
	{
		object body { get; }
	}

	[ComImport, Guid("3050F1D8-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLBodyElement
	{
		IHTMLTxtRange createTextRange();
	}

	[ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLTxtRange
	{
		string text { get; set; }
		void pasteHTML(string html);
		void collapse(bool Start);
		bool findText(string String, int count, int Flags);
	}
}

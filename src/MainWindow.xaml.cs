/*
 * Drives a borderless help viewer: HTML help pages are shown in an embedded WinForms WebBrowser,
 * while a contents tree, an index list and other lists stay in step with the page shown.
 * Selections in the tree and lists lead to ShowHtmContent, which loads the page through the shared
 * ViewModel and adds it to history. They also set the CurrentSelectItem dependency property, whose
 * change callback expands the tree down to that item. A window hook maps WM_NCHITTEST to resize
 * codes for the frameless window and handles a message from a second instance by reading a topic
 * from a file in TEMP. Links clicked inside a page are mapped back to help entries, and a pending
 * anchor or search highlight is applied once the page finishes loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HelpSystem.Properties;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using TreeView = System.Windows.Controls.TreeView;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using System.Windows.Forms;
using DependencyProperty = System.Windows.DependencyProperty;
using PropertyMetadata = System.Windows.PropertyMetadata;
using System.Windows.Interop;
using System.Threading;
using PropertyChangedCallback = System.Windows.PropertyChangedCallback;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using Drawing = System.Drawing;
using ListBox = System.Windows.Controls.ListBox;

namespace HelpSystem
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// An index entry with this id stands for several files that share one FileName; selecting
		/// it opens a menu of those files instead of showing a page.
		/// </summary>
		internal const int DummyID = 100000;
		/// <summary>
		/// Win32 hit-test codes returned from WM_NCHITTEST; several names are aliases for the same
		/// value, such as HTSIZE and HTGROWBOX both being 4.
		/// </summary>
		public enum HitTest
		{
			HTERROR = -2,
			HTTRANSPARENT = -1,
			HTNOWHERE = 0,
			HTCLIENT = 1,
			HTCAPTION = 2,
			HTSYSMENU = 3,
			HTGROWBOX = 4,
			HTSIZE = 4,
			HTMENU = 5,
			HTHSCROLL = 6,
			HTVSCROLL = 7,
			HTMINBUTTON = 8,
			HTMAXBUTTON = 9,
			HTLEFT = 10,
			HTRIGHT = 11,
			HTTOP = 12,
			HTTOPLEFT = 13,
			HTTOPRIGHT = 14,
			HTBOTTOM = 15,
			HTBOTTOMLEFT = 16,
			HTBOTTOMRIGHT = 17,
			HTBORDER = 18,
			HTREDUCE = 8,
			HTZOOM = 9,
			HTSIZEFIRST = 10,
			HTSIZELAST = 17,
			HTOBJECT = 19,
			HTCLOSE = 20,
			HTHELP = 21,
		}
		/// <summary>
		/// Topic to open, set by the constructor or by RedirectTreeTopic before the view model is
		/// asked to expand to it.
		/// </summary>
		public string strTopic;
		private const int WM_NCHITTEST = 0x0084;
		private const int WM_KEYDOWN = 256;
		/// <summary>
		/// Ratio of the pixel width WinForms reports for the primary screen to WPF's width in
		/// device-independent units, such as 1920 / 1536 = 1.25; WndProc divides hook coordinates
		/// by it to compare them with Left and Top.
		/// </summary>
		private double douScreenScaleX;
		private double douScreenScaleY;
		/// <summary>
		/// Distance from a corner, in WPF units, within which a point counts as that corner.
		/// </summary>
		private readonly int cornerWidth = 8;
		/// <summary>
		/// Distance from an edge within which a point counts as that edge when it is not in a
		/// corner zone.
		/// </summary>
		private readonly int borderThickness = 4;
		private Point mousePoint = new Point();
		private ViewModel _viewModel;
		/// <summary>
		/// Anchor part of the last link clicked in a page, kept until OnDocumentComplete clicks the
		/// matching anchor and clears it.
		/// </summary>
		private string strFragment = null;
		/// <summary>
		/// Items of the index's duplicate-name menu; cleared and refilled by each showMenu call.
		/// </summary>
		private List<MenuItemModel> MenuList = new List<MenuItemModel>();
		public MainWindow()
		{
			InitializeComponent();
			InitWindow();
		}
		public MainWindow(string strTopic)
		{
			InitializeComponent();
			this.strTopic = strTopic;
			InitWindow();
		}
		private void InitWindow()
		{
			douScreenScaleX = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
			douScreenScaleY = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / SystemParameters.PrimaryScreenHeight;
			_viewModel = new ViewModel(this);
			DataContext = _viewModel;
			// Registered with handledEventsToo set to true so the handler still runs after the
			// list item itself has handled the mouse press.
			HelpIndexList.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnIndexList_LeftClick), true);


			HelpFavorList.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnLeftClickList), true);
			ResultList.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnLeftClickList), true);

			// ScriptErrorsSuppressed is set so that script errors in help pages show no dialogs.
			htmContent.ScriptErrorsSuppressed = true;
			htmContent.PreviewKeyDown += new PreviewKeyDownEventHandler(htmContent_PreviewKeyDown);
		}
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			IntPtr ptrWindow = new WindowInteropHelper(this).Handle;
			int intStyle = NativeMethods.GetWindowLong(ptrWindow, -16); //get style
			NativeMethods.SetWindowLong(ptrWindow, -16, (intStyle & -8388609 & -786433 & -262145)); //remove border, system menu and sizing frame
		}


		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The hook can only be added once the window has an HwndSource, which is why this runs
			// in OnSourceInitialized rather than in the constructor.
			System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
			if (source != null)
			{
				source.AddHook(new HwndSourceHook(WndProc));
			}
		}
		protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_NCHITTEST)
			{
				// The low and high words of lParam hold the screen X and Y. They are cast to short
				// so that negative coordinates on monitors left of or above the primary one stay
				// negative; for example, 0xFFF6 becomes -10 before scaling.
				mousePoint.X = (short)(lParam.ToInt64() & 0xffff) / douScreenScaleX;
				mousePoint.Y = (short)(lParam.ToInt64() >> 16) / douScreenScaleY;

				// When the window fills the work area, no resize zones are reported and default
				// processing handles the message.
				if (Height >= SystemParameters.WorkArea.Height && Width >= SystemParameters.WorkArea.Width)
				{
					handled = false;
					return IntPtr.Zero;
				}
				// Corners are tested before single edges because the corner zone (cornerWidth, 8) is
				// wider than the edge zone (borderThickness, 4). If the edges came first, a point in a
				// corner would resize along one axis only.
				if (mousePoint.Y - this.Top <= cornerWidth && mousePoint.X - this.Left <= cornerWidth)
				{
					handled = false;
					return IntPtr.Zero;
				}
				else if ((this.ActualHeight + this.Top - mousePoint.Y <= cornerWidth) && (mousePoint.X - this.Left <= cornerWidth))
				{
					handled = true;
					return new IntPtr((int)HitTest.HTBOTTOMLEFT);
				}
				else if ((mousePoint.Y - this.Top <= cornerWidth) && (this.ActualWidth + this.Left - mousePoint.X <= cornerWidth))
				{
					handled = false;
					return IntPtr.Zero;
				}
				else if (this.ActualWidth + this.Left - mousePoint.X <= cornerWidth && this.ActualHeight + this.Top - mousePoint.Y <= cornerWidth)
				{
					handled = true;
					return new IntPtr((int)HitTest.HTBOTTOMRIGHT);
				}
				else if (mousePoint.X - this.Left <= borderThickness)
				{
					handled = true;
					return new IntPtr((int)HitTest.HTLEFT);
				}
				else if (this.ActualWidth + this.Left - mousePoint.X <= borderThickness)
				{
					handled = true;
					return new IntPtr((int)HitTest.HTRIGHT);
				}
				else if (mousePoint.Y - this.Top <= borderThickness)
				{
					handled = false;
					return new IntPtr((int)HitTest.HTTOP);
				}
				else if (this.ActualHeight + this.Top - mousePoint.Y <= borderThickness)
				{
					handled = true;
					return new IntPtr((int)HitTest.HTBOTTOM);
				}

				handled = false;
				return IntPtr.Zero;
			}
			// Sent when the program is started again while this instance runs: the new topic is
			// read, and the window is restored and brought to the front.
			if (msg == OneInstance.WmShowfirstinstance)
			{
				RedirectTreeTopic();
				if (HelpUI.WindowState == WindowState.Minimized)
				{
					HelpUI.WindowState = WindowState.Normal;
				}
				HelpUI.Activate();
				handled = true;
			}
			return IntPtr.Zero;
		}
		/// <summary>
		/// Reads key=value lines from zwhelpargs.txt in the TEMP folder. For each line whose key is
		/// "topic" in any case, the rest becomes strTopic and the tree expands to it, so with
		/// several topic lines the last one wins. Only the first "=" splits a line, so "topic=a=b"
		/// yields "a=b". The file is deleted afterwards so the same request is not applied again.
		/// </summary>
		private void RedirectTreeTopic()
		{
			string file = System.Environment.GetEnvironmentVariable("TEMP") + "\\zwhelpargs.txt";
			if (File.Exists(file))
			{
				StreamReader sr = new StreamReader(file);
				String line;
				String var = null;
				while ((line = sr.ReadLine()) != null)
				{
					int index = line.IndexOf("=");
					if (index != -1)
					{
						var = line.Substring(0, index);
						if (String.Compare("topic", var, StringComparison.OrdinalIgnoreCase) == 0)
						{
							strTopic = line.Substring(index + 1, line.Length - index - 1);
							_viewModel.ExpandToTopic();
						}
					}
				}
				sr.Close();
				File.Delete(file);
			}
		}
		/// <summary>
		/// Selects the first index entry whose FileName starts with the typed text, ignoring case.
		/// Empty text matches the first entry. The ScrollViewer is taken two levels down the list's
		/// visual tree, so this depends on the list's template, and the item index is used as the
		/// scroll offset.
		/// </summary>
		private void OnSearchTextChanged(Object sender, TextChangedEventArgs e)
		{
			String strSearchText = (sender as TextBox).Text;
			foreach (TreeViewModel item in HelpIndexList.ItemsSource)
			{
				if (item.FileName.StartsWith(strSearchText, StringComparison.OrdinalIgnoreCase))
				{
					HelpIndexList.SelectedItem = item;
					((ScrollViewer)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(HelpIndexList, 0), 0)).ScrollToVerticalOffset(HelpIndexList.SelectedIndex);
					break;
				}
			}
		}


		/// <summary>
		/// The print menu is a WinForms ContextMenuStrip, matching the WinForms browser that
		/// prints. The button's origin is converted to window coordinates and then to screen
		/// coordinates, and the menu opens 32 units below it.
		/// </summary>
		private void OnClick_PrintButton(object sender, RoutedEventArgs e)
		{
			ContextMenuStrip printMenu = new ContextMenuStrip();
			printMenu.Items.Add(Properties.Resources.IDS_PRINT, null, new EventHandler(PrintMenuItem_Click));
			printMenu.Items.Add(Properties.Resources.IDS_PRINT_PREVIEW, null, new EventHandler(PrintMenuItem_Click));
			Window win = Window.GetWindow(PrintButton);
			GeneralTransform trans = PrintButton.TransformToAncestor(win);
			Point screenPoint = trans.Transform(new Point(0, 0));
			Point position = HelpUI.PointToScreen(screenPoint);
			printMenu.Show((int)position.X, (int)position.Y + 32);
		}
		/// <summary>
		/// Both print menu items share this handler, which tells them apart by comparing the
		/// clicked item's text with the resource strings.
		/// </summary>
		private void PrintMenuItem_Click(object sender, EventArgs e)
		{
			(sender as System.Windows.Forms.ToolStripMenuItem).Checked = true;
			System.Windows.Forms.ToolStripMenuItem menuItem = sender as System.Windows.Forms.ToolStripMenuItem;
			if (String.Compare(menuItem.Text, Properties.Resources.IDS_PRINT, StringComparison.OrdinalIgnoreCase) == 0)
			{
				htmContent.ShowPrintDialog();


			}
			if (String.Compare(menuItem.Text, Properties.Resources.IDS_PRINT_PREVIEW, StringComparison.OrdinalIgnoreCase) == 0)
			{
				htmContent.ShowPrintPreviewDialog();
			}
		}

		/// <summary>
		/// Switches to the contents view and opens the first root node. If the tree has not yet
		/// generated a container for that node, nothing is selected or shown.
		/// </summary>
		private void OnClick_HomeButton(object sender, RoutedEventArgs e)
		{
			_viewModel.IsShowContent = true;
			TreeViewItem item = this.HelpFileTree.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
			if (item != null)
			{
				item.IsSelected = true;
				item.IsExpanded = true;
				HelpFileTree.Focus();
				ShowHtmContent(HelpFileTree.SelectedItem as TreeViewModel);
			}
		}
		public void ShowHtmContent(TreeViewModel item)
		{
			string strContent = _viewModel.ReadHtmlFromDB(item);
			// Assigning DocumentText makes the browser navigate to about:blank, which
			// htmContent_Navigating_1 ignores so that loading a page does not re-enter it.
			htmContent.DocumentText = strContent;
			htmContent.Update();
			// Every page shown through this method is appended to the view model's history, which
			// the link handler later reads to resolve relative file names.
			_viewModel.AddHistoryList(item);
		}
		private void OnSelectIndexItem(TreeViewModel selectItem)
		{
			List<TreeViewModel> showList;
			// The placeholder entry is replaced by the list of all files with the same name, which
			// showMenu offers as a context menu.
			if (selectItem?.id == DummyID)
			{
				showList = _viewModel.AllFileList.FindAll(FindItem => FindItem.FileName == selectItem.FileName);
				if (showList != null)
				{
					showMenu(showList);
					return;
				}
			}
			else
			{
				string path = null;
				if (selectItem != null)
					path = selectItem.FilePath;
				if (path != null)
				{
					_viewModel.CurrentSelectItem = selectItem;
					CurrentSelectItem = selectItem;
					ShowHtmContent(selectItem);
				}
			}
		}
		/// <summary>
		/// Builds a context menu under the selected index entry with one item per file. The title
		/// is taken from the database when the entry has none.
		/// </summary>
		private void showMenu(List<TreeViewModel> ShowList)
		{

			ContextMenu menu = new ContextMenu();
			HelpIndexList.ContextMenu = menu;
			MenuList.Clear();

			foreach (var item in ShowList)
			{
				string title = null;
				MenuItemModel model = new MenuItemModel();
				TreeViewModel searchItem = new TreeViewModel();
				if (item.Title == null)
				{
					if (item.FilePath != null)
					{
						searchItem = _viewModel.GetFileInfoFromDB(item);
						title = searchItem.Title;
						model.FilePath = searchItem.FilePath;
					}
				}
				else
				{
					title = item.Title;
					model.FilePath = item.FilePath;
					searchItem = item;
				}
				TreeViewModel tmpmodel;
				// Walks up through the parents until it reaches one that has a Position, or a
				// top-level node. That Position names the section in the menu text, as in "Title -
				// - Position". A file with no parent in the list shows no section.
				do
				{
					tmpmodel = _viewModel.AllFileList.Find(pItem => pItem.id == searchItem.ParentId);
					searchItem = tmpmodel;
				} while (tmpmodel != null && tmpmodel.Position == null && tmpmodel.ParentId != 0);
				// For a title "Setup" whose section is "Install", the text is "Setup - - Install";
				// with no section found, it ends in "Setup - - ".
				model.FileDisplayName = title + " - - " + tmpmodel?.Position;
				model.Id = item.id;
				MenuList.Add(model);
			}
			menu.ItemsSource = MenuList;
			menu.DisplayMemberPath = "FileDisplayName";

			HelpIndexList.ContextMenu.PlacementTarget = HelpIndexList.ItemContainerGenerator.ContainerFromIndex(HelpIndexList.SelectedIndex) as ListBoxItem;
			HelpIndexList.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			HelpIndexList.ContextMenu.IsOpen = true;
			// Click handlers are attached after the menu is opened, once its item containers
			// exist, and with handledEventsToo so they still fire.
			for (int i = 0; i < MenuList.Count; i++)
			{
				(menu.ItemContainerGenerator.ContainerFromIndex(i) as MenuItem).AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(MenuItem_Click), true);
			}
		}
		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			// Because the menu is filled through ItemsSource, each MenuItem's Header is the
			// MenuItemModel it was generated from.
			MenuItemModel menuModel = (item.Header as MenuItemModel);
			TreeViewModel tm = _viewModel.AllFileList.Find(pItem => pItem.id == menuModel.Id);
			if (tm != null)
			{
				_viewModel.CurrentSelectItem = tm;
				CurrentSelectItem = tm;

			}
			if (menuModel != null && menuModel.FilePath != null)
				ShowHtmContent(tm);

			HelpIndexList.ContextMenu.IsOpen = false;
		}
		private void OnSelectTreeItemChanged(Object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Setting the dependency property runs OnCurrentSelectItemChanged, which does nothing
			// here because the tree already has this item selected.
			_viewModel.CurrentSelectItem = e.NewValue as TreeViewModel;
			CurrentSelectItem = e.NewValue as TreeViewModel;

			if ((e.NewValue as TreeViewModel).FilePath != null)
			{
				ShowHtmContent(_viewModel.CurrentSelectItem);
			}
		}
		private void OnIndexList_LeftClick(Object sender, MouseButtonEventArgs e)
		{
			TreeViewModel selectItem = (e.Source as ListBox).SelectedItem as TreeViewModel;
			if (selectItem != null)
			{
				OnSelectIndexItem(selectItem);
			}
		}
		/// <summary>
		/// Lists with at most one item are skipped here; OnLeftClickList covers that case, since
		/// clicking an only, already selected item raises no selection change.
		/// </summary>
		private void SelectItemChanged(Object sender, SelectionChangedEventArgs e)
		{
			if ((sender as ListBox).Items.Count <= 1)
				return;
			TreeViewModel selectItem = (sender as ListBox).SelectedItem as TreeViewModel;
			try
			{
				if (selectItem != null && selectItem.FilePath != null)
				{
					ShowHtmContent(selectItem);
					_viewModel.CurrentSelectItem = selectItem;
					CurrentSelectItem = selectItem;
				}
			}
			catch (Exception)
			{
				throw;
			}

		}
		private void OnPressEnterKey(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				_viewModel.SearchCommand.Execute(null);
			}
		}
		private void OnIndexSelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			TreeViewModel item = (sender as ListBox).SelectedItem as TreeViewModel;
			try
			{
				if (item != null)
				{

					// Resolves the selected name to the first file in AllFileList with the same
					// FileName, so a placeholder entry still opens a real page on selection.
					List<TreeViewModel> itemList = _viewModel.AllFileList.FindAll(FindItem => FindItem.FileName == item.FileName);
					if (itemList != null)
					{
						item = itemList.First();
					}
				}
				if (item != null && item.FilePath != null)
				{
					_viewModel.CurrentSelectItem = item;
					CurrentSelectItem = item;
					ShowHtmContent(item);
				}
			}
			catch (Exception)
			{
				throw;
			}

		}

		/// <summary>
		/// Enter acts like a click on the selected index entry, including the duplicate-name menu.
		/// </summary>
		private void OnIndexListPressKey(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				OnSelectIndexItem(HelpIndexList.SelectedItem as TreeViewModel);
			}
		}

		private void HelpIndexList_Initialized(object sender, EventArgs e)
		{
			// Starts with no menu so that right-clicking the index shows nothing until showMenu
			// builds one.
			HelpIndexList.ContextMenu = null;
		}

		/// <summary>
		/// Maps a link clicked in a page to a help entry. A name such as "blanktopic.htm" loses its
		/// five-letter prefix, becoming "topic.htm". A bare name is joined to the folder of the
		/// current history entry, so "b.htm" read from "guide\setup\a.htm" becomes
		/// "guide\setup\b.htm". Slashes then become backslashes, and "..\" and ".\" are removed.
		/// </summary>
		private void htmContent_Navigating_1(object sender, WebBrowserNavigatingEventArgs e)
		{
			System.Uri url = e.Url;
			string strUri = url.ToString();
			string strFileName = null;
			
			if (String.Compare(strUri, "about:blank", StringComparison.OrdinalIgnoreCase) != 0)
			{
				strFileName = url.LocalPath;
				if (strFileName == "" || String.Compare(strFileName, "blank", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return;
				}
				if (strFileName.StartsWith("blank", StringComparison.OrdinalIgnoreCase) && String.Compare(strFileName, "blank", StringComparison.OrdinalIgnoreCase) != 0)
				{
					strFileName = strFileName.Substring(5, strFileName.Length - 5);
				}
				// Kept for OnDocumentComplete; "%20" is turned back into spaces so the fragment
				// can be compared with anchor hrefs.
				strFragment = url.Fragment.Replace("%20", " ");
				if (strFileName.IndexOf("/") == -1)
				{
					string tempPath = _viewModel.HistoryList[_viewModel.CurrentIndex].FilePath;
					if (tempPath.LastIndexOf("\\") != -1)
					{
						tempPath = tempPath.Substring(0, tempPath.LastIndexOf("\\"));
						strFileName = tempPath + "\\" + strFileName;
						strFileName = strFileName.Replace("file:///" + _viewModel.HelpOriginPath + "\\", "");
					}
				}
				strFileName = strFileName.Replace("/", "\\");
				strFileName = strFileName.Replace("..\\", "");
				strFileName = strFileName.Replace(".\\", "");
				// The first entry whose path contains the resolved name, compared in lower case,
				// is taken, so a short name can match a longer path that ends with it.
				TreeViewModel item = _viewModel.AllFileList.Find(FindItem => FindItem.FilePath!= null && FindItem.FilePath.ToLower().Contains(strFileName.ToLower()));
				if (item != null)
				{
					_viewModel.CurrentSelectItem = item;
					CurrentSelectItem = item;
					ShowHtmContent(item);

				}
			}
		}

		private void htmContent_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// The browser's own shortcuts are off while F5 is pressed, so its refresh does not
			// run, and are turned back on for any other key.
			if (e.KeyCode == Keys.F5)
			{
				htmContent.WebBrowserShortcutsEnabled = false;
			}
			else
			{
				htmContent.WebBrowserShortcutsEnabled = true;
			}
		}

		/// <summary>
		/// Handles a click on a list that has exactly one item, which SelectItemChanged leaves
		/// alone.
		/// </summary>
		private void OnLeftClickList(Object sender, MouseButtonEventArgs e)
		{
			if ((sender as ListBox).Items.Count == 1)
			{
				TreeViewModel selectItem = (sender as ListBox).SelectedItem as TreeViewModel;
				try
				{
					if (selectItem != null && selectItem.FilePath != null)
					{
						ShowHtmContent(selectItem);
						_viewModel.CurrentSelectItem = selectItem;
						CurrentSelectItem = selectItem;
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
		}



		private void OnDocumentComplete(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// On the search results tab, each match of the search text is wrapped in a highlighted
			// span.
			if (ResultPanel.IsSelected && SearchContent.Text.Trim() != "")
			{
				string searchStr = SearchContent.Text.Trim();
				string highlightStart = @"<span style='background-color:#0c7de1;color:white'>";
				string highlightEnd = "</span>";
				mshtml.IHTMLDocument2 doc =
					(mshtml.IHTMLDocument2)htmContent.Document.DomDocument;
				mshtml.IHTMLTxtRange tr = ((mshtml.IHTMLBodyElement)doc.body).createTextRange();

				while (tr.findText(searchStr, 1, 2))
				{
					try
					{
						tr.pasteHTML(highlightStart + tr.text + highlightEnd);
					}
					catch (Exception)
					{
					}
					// Collapsing the range to its end makes the next findText start after the
					// pasted span, so the same text is not found again.
					tr.collapse(false);
				}
			}
			// A fragment saved by the link handler is applied by clicking the anchor whose href is
			// the page URL plus that fragment, which moves the page to that spot; the fragment is
			// then cleared.
			if (strFragment != "" && strFragment != null)
			{
				HtmlElementCollection iAnchors = htmContent.Document.GetElementsByTagName("a");
				foreach (HtmlElement anchor in iAnchors)
				{
					if (anchor.GetAttribute("href") == htmContent.Url.OriginalString + strFragment)
					{
						anchor.InvokeMember("click");
						strFragment = null;
					}
				}

			}
		}
		public TreeViewModel CurrentSelectItem
		{
			get { return (TreeViewModel)GetValue(CurrentSelectItemProperty); }
			set { SetValue(CurrentSelectItemProperty, value); }
		}
		/// <summary>
		/// Changing this property runs OnCurrentSelectItemChanged, which brings the contents tree
		/// in line with the item.
		/// </summary>
		public static readonly DependencyProperty CurrentSelectItemProperty =
 DependencyProperty.Register("CurrentSelectItem", typeof(TreeViewModel), typeof(MainWindow), new PropertyMetadata(OnCurrentSelectItemChanged));
		/// <summary>
		/// Works only while the tree is visible and the item is not already the tree's selection.
		/// The path from the item up to a root is collected through ParentId and then walked from
		/// the root down. Each level's container comes from its parent's generator; nodes above the
		/// target are expanded, and UpdateLayout is called so the next level's containers exist.
		/// The target is selected. For item 7 under root 3, the path is [7, 3]: 3 is expanded, then
		/// 7 is selected.
		/// </summary>
		private static void OnCurrentSelectItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			MainWindow win = (MainWindow)obj;
			if (win.HelpFileTree.IsVisible)
			{

				TreeViewModel newValue = args.NewValue as TreeViewModel;
				if (newValue != null && newValue.id != (win.HelpFileTree.SelectedItem as TreeViewModel)?.id)
				{
					List<TreeViewModel> itemPath = new List<TreeViewModel>();
					TreeViewModel tmpModel = newValue;
					TreeViewModel item = win._viewModel.AllFileList.Find(pItem => pItem.id == tmpModel.id);
					itemPath.Add(item);
					while (tmpModel.ParentId != 0)
					{
						item = win._viewModel.AllFileList.Find(pItem => pItem.id == tmpModel.ParentId);
						itemPath.Add(item);
						tmpModel = item;
					}


					TreeViewItem item1 = win.HelpFileTree.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
					if (itemPath.Count != 0)
					{


						for (int i = itemPath.Count - 1; i >= 0; i--)
						{
							if (itemPath[i] != null)
							{
								if (itemPath[i].ParentId == 0)
								{
									item1 = win.HelpFileTree.ItemContainerGenerator.ContainerFromItem(itemPath[i]) as TreeViewItem;
								}
								else if (item1 != null)
								{
									item1 = item1.ItemContainerGenerator.ContainerFromItem(itemPath[i]) as TreeViewItem;
								}
							}
							if (item1 != null && item1.HasItems)
							{
								if (i != 0)
								{

									item1.IsExpanded = true;
									item1.BringIntoView();
									item1.UpdateLayout();
								}
								else
								{
									item1.IsSelected = true;
									item1.BringIntoView();
								}
							}
							else if (item1 != null && i == 0)
							{
								item1.IsSelected = true;
								item1.BringIntoView();
							}

						}

					}


				}
			}

		}
		/// <summary>
		/// Because the property callback skips a hidden tree, this repeats the same walk when the
		/// tree becomes visible. It is deferred to Loaded priority so containers are generated
		/// first, and it acts only when the tree already has a selection that differs from
		/// CurrentSelectItem.
		/// </summary>
		private void HelpFileTree_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((sender as TreeView).IsVisible)
			{
				HelpUI.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new ThreadStart(() =>
				{

					if (_viewModel.CurrentSelectItem != null && ((sender as TreeView).SelectedItem != null && CurrentSelectItem.id != ((sender as TreeView).SelectedItem as TreeViewModel).id))
					{
						List<TreeViewModel> itemPath = new List<TreeViewModel>();
						TreeViewModel tmpModel = CurrentSelectItem;
						TreeViewModel item = _viewModel.AllFileList.Find(pItem => pItem.id == tmpModel.id);
						itemPath.Add(item);
						while (tmpModel.ParentId != 0)
						{
							item = _viewModel.AllFileList.Find(pItem => pItem.id == tmpModel.ParentId);
							itemPath.Add(item);
							tmpModel = item;
						}



						TreeViewItem item1 = HelpFileTree.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
						if (itemPath.Count != 0)
						{


							for (int i = itemPath.Count - 1; i >= 0; i--)
							{
								if (itemPath[i] != null)
								{
									if (itemPath[i].ParentId == 0)
									{
										item1 = HelpFileTree.ItemContainerGenerator.ContainerFromItem(itemPath[i]) as TreeViewItem;
									}
									else if (item1 != null)
									{
										item1 = item1.ItemContainerGenerator.ContainerFromItem(itemPath[i]) as TreeViewItem;
									}
								}
								if (item1 != null && item1.HasItems)
								{
									if (i != 0)
									{

										item1.IsExpanded = true;
										item1.UpdateLayout();
									}
									else
									{
										item1.IsSelected = true;
									}
								}
								else if (item1 != null && i == 0)
								{
									item1.IsSelected = true;
									item1.BringIntoView();
								}
							}

						}
					}
				}));
			}
		}
		/// <summary>
		/// When the index list becomes visible, it selects and scrolls to the entry with the same
		/// id as the tree's selected node. This works only when ItemsSource is a List.
		/// </summary>
		private void OnHelpIndexList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ListBox listView = sender as ListBox;
			if (listView != null && listView.IsVisible)
			{
				HelpUI.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
					 new ThreadStart(() =>
					 {
						 List<TreeViewModel> models = listView.ItemsSource as List<TreeViewModel>;
						 if (models != null)
						 {
							 TreeViewModel find =  models.Find(pItem => pItem.id == (HelpFileTree.SelectedItem as TreeViewModel)?.id);

							 if (find != null)
							 {
								 listView.SelectedItem = find;
								 listView.UpdateLayout();
								 ((ScrollViewer)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(listView, 0), 0)).ScrollToVerticalOffset(listView.SelectedIndex);
							 }

						 }

					 }));
			}
		}
		/// <summary>
		/// Same as the index list handler, but for lists whose ItemsSource is an
		/// ObservableCollection.
		/// </summary>
		private void OnListView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ListBox listView = sender as ListBox;
			if (listView != null && listView.IsVisible)
			{
				HelpUI.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
					 new ThreadStart(() =>
					 {
						 List<TreeViewModel> models = (listView.ItemsSource as ObservableCollection<TreeViewModel>).ToList();
						 if (models != null)
						 {
							 TreeViewModel find = models.Find(pItem => pItem.id == (HelpFileTree.SelectedItem as TreeViewModel)?.id);

							 if (find != null)
							 {
								 listView.SelectedItem = find;
								 listView.UpdateLayout();
								 ((ScrollViewer)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(listView, 0), 0)).ScrollToVerticalOffset(listView.SelectedIndex);
							 }

						 }

					 }));
			}
		}


	}
}

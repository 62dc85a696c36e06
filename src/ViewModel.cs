/*
 * Loads every node from help.db beside the program once, then derives the root tree and the
 * keyword index from that list. Favourites, search results and history hold those same objects, so
 * reference comparisons find them. The commands act on the window directly, showing pages through
 * ShowHtmContent and mirroring the selection into window.CurrentSelectItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace HelpSystem
{
	/// <summary>
	/// The DataContext of MainWindow: the help nodes, the lists, the history and the commands.
	/// </summary>
	public class ViewModel : ObservableObject
	{
		private readonly MainWindow window;
		private readonly HelpDB helpDB;
		private bool isShowContent = true;

		public ViewModel(MainWindow window)
		{
			this.window = window;
			// Trimming the trailing separator leaves a bare folder path; Path.Combine adds one
			// back.
			HelpOriginPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			helpDB = new HelpDB(Path.Combine(HelpOriginPath, "help.db"));
			AllFileList = helpDB.ReadAllFiles();
			// Roots are the rows with ParentId 0; their linked Children carry the rest of the
			// tree.
			TreeList = AllFileList.FindAll(item => item.ParentId == 0);
			IndexList = HelpDB.BuildIndexList(AllFileList);
			BackCommand = new RelayCommand(() => GoToHistory(CurrentIndex - 1));
			ForwardCommand = new RelayCommand(() => GoToHistory(CurrentIndex + 1));
			AddFavoriteCommand = new RelayCommand(AddFavorite);
			SearchCommand = new RelayCommand(Search);
			if (window.strTopic != null)
			{
				// Deferred to Loaded so the topic shows once the window is up.
				window.Loaded += (sender, e) => ExpandToTopic();
			}
		}

		public string HelpOriginPath { get; }
		public List<TreeViewModel> AllFileList { get; }
		public List<TreeViewModel> TreeList { get; }
		public List<TreeViewModel> IndexList { get; }
		public ObservableCollection<TreeViewModel> FavoriteList { get; } = new ObservableCollection<TreeViewModel>();
		public ObservableCollection<TreeViewModel> SearchResultList { get; } = new ObservableCollection<TreeViewModel>();
		public List<TreeViewModel> HistoryList { get; } = new List<TreeViewModel>();
		/// <summary>
		/// -1 while the history is empty, otherwise the index of the entry on screen.
		/// </summary>
		public int CurrentIndex { get; private set; } = -1;
		public TreeViewModel CurrentSelectItem { get; set; }
		public RelayCommand BackCommand { get; }
		public RelayCommand ForwardCommand { get; }
		public RelayCommand AddFavoriteCommand { get; }
		public RelayCommand SearchCommand { get; }

		public bool IsShowContent
		{
			get { return isShowContent; }
			set { SetProperty(ref isShowContent, value); }
		}

		public string ReadHtmlFromDB(TreeViewModel item)
		{
			return helpDB.ReadHtml(item);
		}

		public TreeViewModel GetFileInfoFromDB(TreeViewModel item)
		{
			return helpDB.ReadFileInfo(item);
		}

		/// <summary>
		/// Called for every page shown. A page other than the current entry drops the entries
		/// after the current one and becomes the new current entry.
		/// </summary>
		public void AddHistoryList(TreeViewModel item)
		{
			// A page that GoToHistory shows is already the current entry, so arriving here leaves
			// the history unchanged.
			if (CurrentIndex >= 0 && HistoryList[CurrentIndex] == item)
			{
				return;
			}
			// With 4 entries at CurrentIndex 1, entries 2 and 3 are dropped; at -1 nothing is.
			HistoryList.RemoveRange(CurrentIndex + 1, HistoryList.Count - CurrentIndex - 1);
			HistoryList.Add(item);
			CurrentIndex = HistoryList.Count - 1;
		}

		/// <summary>
		/// Shows the first page whose path contains the window's topic, and selects it in the tree.
		/// </summary>
		public void ExpandToTopic()
		{
			// Both sides are lower-cased and slashes become backslashes, so a topic given as
			// cmd/line.htm matches a stored path cmd\line.htm.
			string topic = window.strTopic.ToLower().Replace("/", "\\");
			// The first node in id order whose path contains the topic wins.
			TreeViewModel item = AllFileList.Find(FindItem => FindItem.FilePath != null && FindItem.FilePath.ToLower().Contains(topic));
			if (item != null)
			{
				window.ShowHtmContent(item);
				CurrentSelectItem = item;
				window.CurrentSelectItem = item;
				IsShowContent = true;
			}
		}

		private void GoToHistory(int index)
		{
			// Back on the first entry or Forward on the last falls outside the range and does
			// nothing.
			if (index >= 0 && index < HistoryList.Count)
			{
				CurrentIndex = index;
				CurrentSelectItem = HistoryList[index];
				window.CurrentSelectItem = CurrentSelectItem;
				window.ShowHtmContent(CurrentSelectItem);
			}
		}

		private void AddFavorite()
		{
			// Only nodes with a page are added, and each at most once.
			if (CurrentSelectItem != null && CurrentSelectItem.FilePath != null && !FavoriteList.Contains(CurrentSelectItem))
			{
				FavoriteList.Add(CurrentSelectItem);
			}
		}

		private void Search()
		{
			string text = window.SearchContent.Text.Trim();
			if (text == "")
			{
				return;
			}
			SearchResultList.Clear();
			foreach (int id in helpDB.Search(text))
			{
				SearchResultList.Add(AllFileList.Find(item => item.id == id));
			}
			window.ResultPanel.IsSelected = true;
		}
	}
}

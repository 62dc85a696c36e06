/*
 * Checks HelpDB against the shipped help.db: tree linking and page reads, the folding of shared
 * index keywords, title lookup and text search. The expected names and ids hold only for that
 * database's content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelpSystem;
using Xunit;

namespace HelpSystem.Tests
{
	/// <summary>
	/// Runs HelpDB on the help.db that src ships, as the ViewModel does.
	/// </summary>
	public class HelpDBTests
	{
		/// <summary>
		/// HelpDB opens the file read-only, so the tests leave it unchanged.
		/// </summary>
		private readonly HelpDB helpDB = new HelpDB(Path.Combine(AppContext.BaseDirectory, "help.db"));

		[Fact]
		public void Contents_LinksChildrenToParents_AndReadsPages()
		{
			List<TreeViewModel> all = helpDB.ReadAllFiles();
			TreeViewModel commands = all.Single(item => item.FileName == "Commands");

			// Children keep the id order of ReadAllFiles, so LINE precedes CIRCLE.
			Assert.Equal(new[] { "LINE", "CIRCLE" }, commands.Children.Select(item => item.FileName));
			Assert.All(commands.Children, item => Assert.Equal(commands.id, item.ParentId));
			Assert.Equal("Home", all.First(item => item.ParentId == 0).FileName);
			Assert.Contains("<h1>LINE command</h1>", helpDB.ReadHtml(commands.Children[0]));
			// A grouping node has no Content, so ReadHtml gives null.
			Assert.Null(helpDB.ReadHtml(commands));
		}

		[Fact]
		public void Index_SharedKeywordStandsOnce_AndChooserReadsTitle()
		{
			List<TreeViewModel> all = helpDB.ReadAllFiles();
			List<TreeViewModel> index = HelpDB.BuildIndexList(all);

			// Sorted by FileName, with both LINE pages folded into one entry.
			Assert.Equal(new[] { "CIRCLE", "Home", "LINE" }, index.Select(item => item.FileName));
			// 100000 is MainWindow.DummyID, which the tests cannot load without WPF.
			Assert.Equal(100000, index.Single(item => item.FileName == "LINE").id);
			Assert.DoesNotContain(index, item => item.FileName == "Commands");

			TreeViewModel line = all.First(item => item.FileName == "LINE");
			TreeViewModel info = helpDB.ReadFileInfo(line);
			Assert.Equal("LINE command", info.Title);
			Assert.Equal(line.ParentId, info.ParentId);
		}

		[Fact]
		public void Search_FindsEveryPageThatHoldsTheText()
		{
			// Pages 3 and 6 both mention endpoint, returned in id order.
			Assert.Equal(new[] { 3, 6 }, helpDB.Search("endpoint"));
			Assert.Empty(helpDB.Search("no page holds this"));
		}
	}
}

using System.Collections.Generic;

namespace HelpSystem
{
	/// <summary>
	/// One node of the help database: a row of the HelpFile table, with its child nodes.
	/// </summary>
	public class TreeViewModel
	{
		public int id { get; set; }
		public int ParentId { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public string Title { get; set; }
		public string Position { get; set; }
		public List<TreeViewModel> Children { get; set; } = new List<TreeViewModel>();
	}
}

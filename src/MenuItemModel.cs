namespace HelpSystem
{
	/// <summary>
	/// One entry of the chooser menu that an index keyword shared by several pages opens.
	/// </summary>
	public class MenuItemModel
	{
		public int Id { get; set; }
		public string FilePath { get; set; }
		public string FileDisplayName { get; set; }
	}
}

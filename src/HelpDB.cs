using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace HelpSystem
{
	/// <summary>
	/// Every read of help.db, and the shaping of its rows. It holds no WPF type, so the tests
	/// run it on any system.
	/// </summary>
	public class HelpDB
	{
		private readonly string connectionString;

		public HelpDB(string dbPath)
		{
			connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath, Mode = SqliteOpenMode.ReadOnly }.ToString();
		}

		/// <summary>
		/// Every node, each with its Children linked, in id order.
		/// </summary>
		public List<TreeViewModel> ReadAllFiles()
		{
			List<TreeViewModel> all = new List<TreeViewModel>();
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = new SqliteCommand("SELECT id, ParentId, FileName, FilePath, Position FROM HelpFile ORDER BY id", connection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					all.Add(new TreeViewModel
					{
						id = reader.GetInt32(0),
						ParentId = reader.GetInt32(1),
						FileName = reader.GetString(2),
						FilePath = reader.IsDBNull(3) ? null : reader.GetString(3),
						Position = reader.IsDBNull(4) ? null : reader.GetString(4),
					});
				}
			}
			foreach (TreeViewModel item in all)
			{
				all.Find(parent => parent.id == item.ParentId)?.Children.Add(item);
			}
			return all;
		}

		/// <summary>
		/// The page's HTML, or null for a node without a page.
		/// </summary>
		public string ReadHtml(TreeViewModel item)
		{
			return ReadColumn("SELECT Content FROM HelpFile WHERE id = @id", item.id);
		}

		/// <summary>
		/// A copy of the item with its Title read from the database.
		/// </summary>
		public TreeViewModel ReadFileInfo(TreeViewModel item)
		{
			return new TreeViewModel
			{
				id = item.id,
				ParentId = item.ParentId,
				FileName = item.FileName,
				FilePath = item.FilePath,
				Position = item.Position,
				Title = ReadColumn("SELECT Title FROM HelpFile WHERE id = @id", item.id),
			};
		}

		/// <summary>
		/// The ids of the pages whose HTML contains the text.
		/// </summary>
		public List<int> Search(string text)
		{
			List<int> ids = new List<int>();
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = new SqliteCommand("SELECT id FROM HelpFile WHERE Content LIKE '%' || @text || '%' ORDER BY id", connection))
			{
				command.Parameters.AddWithValue("@text", text);
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						ids.Add(reader.GetInt32(0));
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// The keyword index: the nodes that have a page, sorted by FileName. A FileName that
		/// several pages share stands once, as an entry with id MainWindow.DummyID.
		/// </summary>
		public static List<TreeViewModel> BuildIndexList(List<TreeViewModel> all)
		{
			return all.Where(item => item.FilePath != null)
				.GroupBy(item => item.FileName)
				.Select(group => group.Count() == 1 ? group.First() : new TreeViewModel { id = MainWindow.DummyID, FileName = group.Key })
				.OrderBy(item => item.FileName)
				.ToList();
		}

		private SqliteConnection Open()
		{
			SqliteConnection connection = new SqliteConnection(connectionString);
			connection.Open();
			return connection;
		}

		private string ReadColumn(string sql, int id)
		{
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = new SqliteCommand(sql, connection))
			{
				command.Parameters.AddWithValue("@id", id);
				return command.ExecuteScalar() as string;
			}
		}
	}
}

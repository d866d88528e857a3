using System.Collections.Generic;
using ImageVault.Common.Data;
using Meridium.Data;

namespace MigrationUI.Data.Iv3
{
	/// <summary>
	/// A source category: a row of IS_Categories (SourceAlbumId -1), or one generated from an album
	/// (SourceAlbumId is the album id), nested as the albums are.
	/// </summary>
	public class Iv3Category
	{
		public Iv3Category()
		{
			Categories = new List<Iv3Category>();
			SourceAlbumId = -1;
		}

		public Iv3Category(SqlUtil reader)
			: this()
		{
			Id = reader.GetInt32("Category_id");
			Name = reader.GetString("CategoryName");
		}

		public int Id { get; set; }
		public string Name { get; set; }
		public List<Iv3Category> Categories { get; set; }
		public int SourceAlbumId { get; set; }
		public int NrOfImages { get; set; }

		/// <summary>
		/// The destination category of a nested category.
		/// </summary>
		public Category Iv4Cat { get; set; }
	}
}

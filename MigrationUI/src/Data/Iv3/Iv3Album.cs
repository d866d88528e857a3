/*
 * An Album that can be built from an IS_Albums database row, from a name, id and parent id, or by
 * copying every field of an existing Album. A row whose ParentAlbumId is null gets -1 as its
 * parent.
 */
using ImageStoreNET.Classes.Data;
using Meridium.Data;

namespace MigrationUI.Data.Iv3
{
	public class Iv3Album : Album
	{
		public Iv3Album(SqlUtil reader)
			: this(reader.GetString("AlbumName"), reader.GetInt32("Album_id"),
			reader.IsDBNull("ParentAlbumId") ? -1 : reader.GetInt32("ParentAlbumId"))
		{
		}

		public Iv3Album(string name, int id, int parentId)
			: base(name, id)
		{
			ParentAlbumId = parentId;
		}

		public Iv3Album(Album src)
			: base(src.Name, src.Id, src.NrOfImages, src.NotifyDaysBeforeArchive, src.Description,
			src.CreatedDate, src.ChangedDate, src.Personal, src.ParentAlbumId, src.Rights, src.FileSizeRestriction)
		{
		}
	}
}

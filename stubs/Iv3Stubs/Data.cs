// Stand-in for the IV3 archive API: the records (albums, rights, metadata, formats, images) that DataFactory fills from the archive file.
using System;
using System.Collections.Generic;
using System.Linq;
using ImageStoreNET.Constants;

namespace ImageStoreNET.Constants
{
	public enum MustBeEnteredRules { CreateNewWithData }
}

namespace ImageStoreNET.Classes
{
	public class ImageStoreException : Exception
	{
		public ImageStoreException(string message) : base(message) { }
	}
}

namespace ImageStoreNET.Classes.Data
{
	[Flags]
	public enum EffectiveAlbumRights : byte
	{
		None = 0, Read = 1, ViewOnline = 2, EditMetaData = 4, Write = 8, CreateMasters = 16, Administrate = 32, Manage = 64
	}

	public enum MetaDataTypeValueTypes { Text, Number, Date, DateTime }
	public enum ConversionFormatTypes { Original, Jpeg, Gif, Png, Tiff, Eps }
	[Flags]
	public enum ArchiveSearchOptions { AllImages = 2 }
	public enum ApplicationModes2 { SelectImage = 1, SelectInsert = 2 }

	public class SystemUser { }

	public class Album
	{
		private AlbumRightsList _rights;
		private Album _parent;
		private MetaDataList _metaData;

		public Album(string name, int id)
		{
			Name = name; Id = id; ParentAlbumId = -1;
		}

		public Album(string name, int id, int nrOfImages, int notifyDaysBeforeArchive, string description, DateTime createdDate,
			DateTime changedDate, bool personal, int parentAlbumId, AlbumRightsList rights, int fileSizeRestriction)
			: this(name, id)
		{
			NrOfImages = nrOfImages; NotifyDaysBeforeArchive = notifyDaysBeforeArchive; Description = description;
			CreatedDate = createdDate; ChangedDate = changedDate; Personal = personal; ParentAlbumId = parentAlbumId;
			_rights = rights; FileSizeRestriction = fileSizeRestriction;
		}

		public string Name { get; set; }
		public int Id { get; set; }
		public int NrOfImages { get; set; }
		public int NotifyDaysBeforeArchive { get; set; }
		public string Description { get; set; }
		public DateTime CreatedDate { get; set; }
		public DateTime ChangedDate { get; set; }
		public bool Personal { get; set; }
		public int FileSizeRestriction { get; set; }
		/// <summary>-1 (or 0) = no parent.</summary>
		public int ParentAlbumId { get; set; }
		public AlbumRightsList Rights
		{
			get { return _rights ?? (_rights = DataFactory.Instance.GetAlbumRights(Id)); }
			set { _rights = value; }
		}
		public Album ParentAlbum
		{
			get { return _parent ?? (ParentAlbumId > 0 ? DataFactory.Instance.FindAlbum(ParentAlbumId) : null); }
			set { _parent = value; }
		}
		public MetaDataList MetaData
		{
			get { return _metaData ?? (_metaData = DataFactory.Instance.GetAlbumMetaData(Id)); }
			set { _metaData = value; }
		}
	}

	public class AlbumList : List<Album> { }

	public class AlbumRights
	{
		public AlbumRights(int rights, string username, bool isUser)
		{
			Rights = rights; Username = username; IsUser = isUser;
		}
		public int Rights { get; set; }
		public string Username { get; set; }
		public bool IsUser { get; set; }
	}

	public class AlbumRightsList : List<AlbumRights> { }

	public class MetaDataType
	{
		// The analysis export (DataContractSerializer) needs a parameterless constructor.
		public MetaDataType() { }
		public MetaDataType(int id, string name, int group, MustBeEnteredRules mustBeEnteredRule, MetaDataTypeValueTypes valueType, bool isSystem)
		{
			Id = id; Name = name; Group = group; MustBeEnteredRule = mustBeEnteredRule; ValueType = valueType; IsSystem = isSystem;
		}
		public int Id { get; set; }
		public string Name { get; set; }
		public int Group { get; set; }
		public MustBeEnteredRules MustBeEnteredRule { get; set; }
		public MetaDataTypeValueTypes ValueType { get; set; }
		public bool IsSystem { get; set; }
	}

	public class MetaData
	{
		// Values by language code; "" holds the value without language.
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public int MetaDataId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool MustBeEntered { get; set; }
		public bool UseAsAltText { get; set; }
		public bool UseAsSystemAltText { get; set; }
		public bool DefaultShow { get; set; }
		public MetaDataType MetaDataType { get; set; }
		public int IptcKeyID { get; set; }
		public IptcKey IptcKey { get; set; }
		public bool AlbumMustBeEntered { get; set; }

		public string Value
		{
			get { return this[null]; }
			set { this[null] = value; }
		}

		public string this[string language]
		{
			get { string v; return _values.TryGetValue(language ?? "", out v) ? v : null; }
			set { _values[language ?? ""] = value; }
		}

		internal List<string> GetDefinedLanguages()
		{
			return _values.Keys.Where(k => k != "").ToList();
		}
	}

	public class MetaDataList : List<MetaData> { }

	public class IptcKey
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class IptcKeyList : List<IptcKey> { }

	public class ConversionFormat
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool SystemFormat { get; set; }
		public ConversionFormatTypes ConversionFormatType { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}

	public class ConversionFormatList : List<ConversionFormat> { }

	public class Category
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class CategoryList : List<Category> { }

	public class DataObject
	{
		public int Id { get; set; }
		public int AlbumId { get; set; }
		public string Filename { get; set; }
		public string OriginalFilename { get; set; }
		public string UserName { get; set; }
		public CategoryList Categories { get; set; }
		public MetaDataList MetaData { get; set; }
		public string TranslatedAlbumName { get; set; }
		public string MetaDataDefaultValue { get; set; }
	}
}

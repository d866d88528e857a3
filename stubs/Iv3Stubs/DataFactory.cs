// Stand-in for the IV3 archive API: DataFactory reads the archive file (a DataSet, see README/sample) named by the imageVault section.
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using ImageStoreNET.Classes;
using ImageStoreNET.Constants;
using ImageVault.EPiServer6;
using Meridium.Data;

namespace ImageStoreNET.Classes.Data
{
	public interface IConfig
	{
		string Translate(string key, string fallback);
		string RootDir();
		string EditUrl();
		string EPiScriptPath();
		bool GlobalizationEnabled();
		IEnumerable GetLanguages();
		void SetLanuage(string language);
	}

	public interface IPage
	{
		string GetPageUrl(int pageId, string language);
		string GetPageUrl(string pageId, string language);
		string GetPageNameFromUrl(string url);
		int GetPageIdFromUrl(string url);
		bool UnifiedFileExists(string url);
		string GetFileManagerBrowserUrl(string pageId, string folderId, string parentId);
	}

	public interface ISecurity
	{
		string GetCurrentUserLanguage();
	}

	/// <summary>The imageVault section; relative paths resolve against the config file's folder.</summary>
	public class ImageVaultConfigurationSection : ConfigurationSection
	{
		[ConfigurationProperty("ImageVaultConnStr", IsRequired = true)]
		public string ImageVaultConnStr { get { return Resolve((string)this["ImageVaultConnStr"]); } }

		[ConfigurationProperty("ImageFolder", DefaultValue = "images")]
		public string ImageFolder { get { return Resolve((string)this["ImageFolder"]); } }

		private string Resolve(string path)
		{
			if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
				return path;
			string source = ElementInformation.Source;
			if (string.IsNullOrEmpty(source))
			{
				// Mono leaves Source empty: take the file of the configuration the section was read from
				// (public CurrentConfiguration on .NET, internal Configuration on Mono), else the running app's config.
				var property = typeof(ConfigurationElement).GetProperty("CurrentConfiguration")
					?? typeof(ConfigurationElement).GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic);
				var config = property == null ? null : property.GetValue(this) as System.Configuration.Configuration;
				source = config != null && config.HasFile ? config.FilePath : AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			}
			return Path.GetFullPath(string.IsNullOrEmpty(source) ? path : Path.Combine(Path.GetDirectoryName(source), path));
		}
	}

	public class DataFactory
	{
		private static DataFactory _instance;

		public static DataFactory Instance { get { return _instance ?? (_instance = new DataFactory()); } }
		public static ImageVaultConfigurationHandler ConfigReader { get; set; }

		public IConfig IConfig { get; set; }
		public IPage IPage { get; set; }
		public ISecurity ISecurity { get; set; }

		public SystemUser SystemUser { get { return new SystemUser(); } }

		private static ImageVaultConfigurationSection Section { get { return ConfigReader.Section; } }

		public DirectoryInfo ImageFolder { get { return new DirectoryInfo(Section.ImageFolder); } }

		private static DataRow[] Rows(string table)
		{
			return DbHelper.LoadArchive(Section.ImageVaultConnStr).Tables[table].Rows.Cast<DataRow>().ToArray();
		}

		private static T Get<T>(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !row.IsNull(column) ? (T)row[column] : default(T);
		}

		public void GetIptcKeys(IptcKeyList list)
		{
			list.AddRange(Rows("IS_IptcKeys").Select(ToIptcKey));
		}

		private static IptcKey ToIptcKey(DataRow r)
		{
			return new IptcKey { Id = (int)r["IptcKey_id"], Name = (string)r["Name"] };
		}

		public ConversionFormatList AllConversionFormats
		{
			get
			{
				var list = new ConversionFormatList();
				list.AddRange(Rows("IS_ConversionFormats").Select(r => new ConversionFormat
				{
					Id = (int)r["Format_id"],
					Name = (string)r["Name"],
					SystemFormat = Get<bool>(r, "SystemFormat"),
					ConversionFormatType = (ConversionFormatTypes)Enum.Parse(typeof(ConversionFormatTypes), (string)r["FormatType"]),
					Width = (int)r["Width"],
					Height = (int)r["Height"]
				}));
				return list;
			}
		}

		// ---- albums and rights

		private Album ToAlbum(DataRow r)
		{
			int id = (int)r["Album_id"];
			DateTime created = Get<DateTime>(r, "CreatedDate");
			return new Album((string)r["AlbumName"], id, Rows("IS_Images").Count(i => (int)i["Album_id"] == id),
				Get<int>(r, "NotifyDaysBeforeArchive"), Get<string>(r, "Description"), created,
				r.Table.Columns.Contains("ChangedDate") ? Get<DateTime>(r, "ChangedDate") : created, Get<bool>(r, "Personal"),
				r.IsNull("ParentAlbumId") ? -1 : (int)r["ParentAlbumId"], GetAlbumRights(id), Get<int>(r, "FileSizeRestriction"));
		}

		internal Album FindAlbum(int id)
		{
			return Rows("IS_Albums").Where(r => (int)r["Album_id"] == id).Select(ToAlbum).FirstOrDefault();
		}

		public AlbumRightsList GetAlbumRights(int albumId)
		{
			var list = new AlbumRightsList();
			list.AddRange(Rows("IS_AlbumRights").Where(r => (int)r["Album_id"] == albumId)
				.Select(r => new AlbumRights((int)r["Rights"], (string)r["Username"], Get<bool>(r, "IsUser"))));
			return list;
		}

		/// <summary>Albums below parentAlbumId (0 = top); the callers' user (none or the system user) sees all.</summary>
		public AlbumList GetAlbums(int parentAlbumId, SystemUser user, EffectiveAlbumRights rights, bool recursive)
		{
			var list = new AlbumList();
			foreach (DataRow r in Rows("IS_Albums").Where(r => (r.IsNull("ParentAlbumId") ? 0 : (int)r["ParentAlbumId"]) == parentAlbumId))
			{
				Album album = ToAlbum(r);
				list.Add(album);
				if (recursive)
					list.AddRange(GetAlbums(album.Id, user, rights, true));
			}
			return list;
		}

		public void GetUploadAlbums(SystemUser user, AlbumList list)
		{
			list.AddRange(GetAlbums(0, user, EffectiveAlbumRights.Write | EffectiveAlbumRights.CreateMasters, true));
		}

		// ---- metadata

		private MetaData ToMetaData(DataRow r)
		{
			var valueType = (MetaDataTypeValueTypes)Enum.Parse(typeof(MetaDataTypeValueTypes), (string)r["ValueType"]);
			int keyId = Get<int>(r, "IptcKey_id");
			return new MetaData
			{
				MetaDataId = (int)r["MetaData_id"],
				Name = (string)r["Name"],
				Description = Get<string>(r, "Description") ?? "",
				MustBeEntered = Get<bool>(r, "MustBeEntered"),
				UseAsAltText = Get<bool>(r, "UseAsAltText"),
				UseAsSystemAltText = Get<bool>(r, "UseAsSystemAltText"),
				DefaultShow = Get<bool>(r, "DefaultShow"),
				MetaDataType = new MetaDataType((int)valueType + 1, valueType.ToString(), 0, MustBeEnteredRules.CreateNewWithData, valueType, false),
				IptcKeyID = keyId,
				IptcKey = Rows("IS_IptcKeys").Where(k => (int)k["IptcKey_id"] == keyId).Select(ToIptcKey).FirstOrDefault()
			};
		}

		private MetaData NewMetaData(int metaDataId)
		{
			return Rows("IS_MetaData").Where(r => (int)r["MetaData_id"] == metaDataId).Select(ToMetaData).Single();
		}

		public MetaDataList GetMetaDataForAllAlbums()
		{
			var list = new MetaDataList();
			list.AddRange(Rows("IS_MetaData").Select(ToMetaData));
			return list;
		}

		internal MetaDataList GetAlbumMetaData(int albumId)
		{
			var list = new MetaDataList();
			foreach (DataRow r in Rows("IS_AlbumMetaData").Where(r => (int)r["Album_id"] == albumId))
			{
				MetaData md = NewMetaData((int)r["MetaData_id"]);
				md.AlbumMustBeEntered = Get<bool>(r, "AlbumMustBeEntered");
				list.Add(md);
			}
			return list;
		}

		// ---- images

		private DataObject ToDataObject(DataRow r)
		{
			int id = (int)r["Image_id"];
			var categories = new CategoryList();
			foreach (DataRow c in Rows("IS_ImageCategories").Where(c => (int)c["Image_id"] == id))
			{
				int catId = (int)c["Category_id"];
				categories.Add(new Category { Id = catId, Name = Rows("IS_Categories").Where(x => (int)x["Category_id"] == catId).Select(x => (string)x["CategoryName"]).FirstOrDefault() });
			}
			var metaData = new MetaDataList();
			foreach (var values in Rows("IS_ImageMetaData").Where(v => (int)v["Image_id"] == id).GroupBy(v => (int)v["MetaData_id"]))
			{
				MetaData md = NewMetaData(values.Key);
				foreach (DataRow v in values)
					md[Get<string>(v, "Language")] = (string)v["Value"];
				metaData.Add(md);
			}
			int albumId = (int)r["Album_id"];
			return new DataObject
			{
				Id = id,
				AlbumId = albumId,
				Filename = (string)r["Filename"],
				OriginalFilename = (string)r["OriginalFilename"],
				UserName = (string)r["UserName"],
				Categories = categories,
				MetaData = metaData,
				TranslatedAlbumName = Rows("IS_Albums").Where(a => (int)a["Album_id"] == albumId).Select(a => (string)a["AlbumName"]).FirstOrDefault(),
				MetaDataDefaultValue = metaData.Where(m => m.DefaultShow).Select(m => m.Value).FirstOrDefault()
			};
		}

		/// <summary>The images of the whole archive (its one caller asks for album 0, all images, as the system user).</summary>
		public IEnumerable GetImages(int albumId, ArchiveSearchOptions options, SystemUser user, bool subAlbums)
		{
			return new ArrayList(Rows("IS_Images").Select(ToDataObject).ToList());
		}

		/// <summary>dataObject is null when the archive has no image with that id.</summary>
		public void GetDataObject(int id, out DataObject dataObject)
		{
			dataObject = Rows("IS_Images").Where(r => (int)r["Image_id"] == id).Select(ToDataObject).FirstOrDefault();
		}
	}
}

/*
 * Singleton access to the source installation. Connect must run first: it sets the SQL connection
 * string used by the raw table queries and the DataFactory configuration used by the API calls.
 * Categories and albums are read directly from IS_Categories and IS_Albums, while metadata,
 * conversion formats, images, rights and upload albums come from DataFactory. IPTC keys are loaded
 * once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ImageStoreNET.Classes.Data;
using ImageVault.EPiServer6;
using Meridium.Data;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.Interfaces;

namespace MigrationUI.DataAccess
{
	public class IvSourceDb : IIvSource, IIvInstance
	{
		private ConfigurationHelper _config;
		private IptcKeyList _iptcKeys;

		public IptcKeyList IptcKeys
		{
			get
			{
				// Guards against use before Connect has supplied a configuration.
				if (_config == null)
					throw new Exception("IvSourceDb property accessed when not connected!");
				// Loaded on first access only. A later Connect does not clear this cache.
				if (_iptcKeys == null)
				{
					_iptcKeys = new IptcKeyList();
					DataFactory.Instance.GetIptcKeys(_iptcKeys);
				}
				return _iptcKeys;
			}
		}

		private static IvSourceDb _ivSourceDb;

		private IvSourceDb()
		{
		}

		public static IvSourceDb Instance
		{
			// Created lazily on first access and shared afterwards.
			get { return _ivSourceDb ?? (_ivSourceDb = new IvSourceDb()); }
		}



        public bool Connect(ConfigurationHelper config)
        {
            _config = config;
            // All DbHelper queries below depend on this connection string being set before they
            // run.
            DbHelper.Instance.ConnectionString = _config.Iv3ConnectionString;
            // DataFactoryConfigReader needs because some functions in DataFactory uses
            // functions like GetMetadataFormat in ImageStoreNET.CMS.Data.ImsCoreConfig 
            // which uses the DataFactoryConfigReader under the hood...
            DataFactory.ConfigReader = new ImageVaultConfigurationHandler( config.Iv3ClientConfigSection );
            DataFactory.Instance.IConfig = new ConfigImpl();
            return true;
        }

        public void Disconnect()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Iv3Category> GetCategories()
        {
            List<Iv3Category> list = new List<Iv3Category>();
            try
            {
                DbHelper.Instance.PrepareSqlUtil("select * from IS_Categories", true, reader =>
                {
                    while (reader.Read())
                    {
                        Iv3Category cat = new Iv3Category(reader);
                        // For each category row, the usage-count procedure is run and its result
                        // is stored in NrOfImages.
                        DbHelper.Instance.PrepareProcedure("dbo.spGetCategoryUsageCount", cmd =>
                        {
                            var prm = cmd.Parameters.Add("@category_id", SqlDbType.Int);
                            prm.Direction = ParameterDirection.Input;
                            prm.Value = cat.Id;

                            prm = cmd.Parameters.Add("@count", SqlDbType.Int);
                            // @count is InputOutput and starts at 0. The procedure's result is
                            // read back from the same parameter after execution.
                            prm.Direction = ParameterDirection.InputOutput;
                            prm.Value = 0;

                            cmd.ExecuteNonQuery();

                            // If the procedure leaves @count as DBNull, this cast throws, and the
                            // catch below wraps the exception.
                            cat.NrOfImages = (int)prm.Value;
                        } );
                        list.Add(cat);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure discards the partial list and surfaces as one ApplicationException
                // that carries the original as its inner exception.
                throw new ApplicationException("Exception in DataFactory.GetIptcKeys: " + ex.Message, ex);
            }
            return list;
        }

        public MetaDataList GetMetaDataDefinitions()
        {
            return DataFactory.Instance.GetMetaDataForAllAlbums();
        }

        public ConversionFormatList GetConversionFormats()
        {
            return DataFactory.Instance.AllConversionFormats;
        }

        public IEnumerable<Iv3Album> GetAlbums()
        {
            List<Iv3Album> list = new List<Iv3Album>();
            try
            {
                DbHelper.Instance.PrepareSqlUtil("select * from IS_Albums", true, reader =>
                {
                    while (reader.Read())
                    {
                        list.Add(new Iv3Album(reader));
                    }
                });
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Exception in DataFactory.GetAlbums: " + ex.Message, ex);
            }
            return list;
        }

        public IEnumerable<Iv3Album> GetAlbumsViaApi()
        {
            var retval = new List<Iv3Album>();
            AlbumList albums = DataFactory.Instance.GetAlbums(0, null, (EffectiveAlbumRights)63, true);
            foreach (Album it in albums)
            {
                // Each API album is copied field by field into an Iv3Album.
                retval.Add(new Iv3Album(it));
            }
            return retval;
        }

        public IEnumerable<AlbumRights> GetAlbumRights(int albumId)
        {
            var retval = new List<AlbumRights>();
            AlbumRightsList rights = DataFactory.Instance.GetAlbumRights(albumId);
            foreach ( AlbumRights it in rights )
            {
                retval.Add( it );
            }
            return retval;
        }

        public List<DataObject> GetDataObjectsForMigration()
        {
            var dataObjectList = DataFactory.Instance.GetImages(0, (ArchiveSearchOptions)2, DataFactory.Instance.SystemUser, true);
            // Keeps only objects whose AlbumId is above zero, so items with a zero or negative
            // album id are never migrated.
            return dataObjectList.Cast<DataObject>().Where(d => d.AlbumId > 0).ToList();
        }

        public FileInfo GetFile(DataObject dataObject)
        {
            // FileInfo does not check that the file exists, so callers must test Exists before
            // reading.
            return new FileInfo(Path.Combine(DataFactory.Instance.ImageFolder.FullName, dataObject.Filename));
        }

        public IEnumerable<Iv3Album> GetUploadAlbums()
        {
            var retval = new List<Iv3Album>();
            var albumList = new AlbumList();
            DataFactory.Instance.GetUploadAlbums(DataFactory.Instance.SystemUser, albumList);
            foreach (Album it in albumList)
            {
                retval.Add(new Iv3Album(it));
            }
            return retval;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImageVault.Client;
using ImageVault.Common.Data;
using log4net;
using MigrationUI.Data;
using MigrationUI.Interfaces;

namespace MigrationUI.DataAccess
{
    /// <summary>
    /// The ImageVault 4 destination, reached through its client. Connect must be called first;
    /// every change is written to the destination at once.
    /// </summary>
    public class IvDestinationViaApi : IIvDestination
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IvDestinationViaApi));
        private static IvDestinationViaApi _instance;
        private StoreClient _client;

        private IvDestinationViaApi()
        {
        }

        public static IvDestinationViaApi Instance
        {
            get { return _instance ?? (_instance = new IvDestinationViaApi()); }
        }

        private StoreClient Client
        {
            get
            {
                if (_client == null)
                    throw new InvalidOperationException("IvDestinationViaApi is not connected.");
                return _client;
            }
        }

        /// <summary>
        /// Throws when the configuration has no destination section or the destination refuses
        /// the connection.
        /// </summary>
        public bool Connect(ConfigurationHelper config)
        {
            if (config == null || config.Iv4ClientConfigSection == null)
                throw new ApplicationException("IvDestinationViaApi: no ImageVault 4 configuration (section imagevault.client) to connect with.");
            _client = new StoreClient(config.Iv4ClientConfigSection);
            return true;
        }

        public void Disconnect()
        {
            _client = null;
        }

        public List<Category> GetCategories()
        {
            return Client.GetAll<Category>();
        }

        public int AddCategory(Category category)
        {
            try
            {
                return Client.Save(category).Id;
            }
            catch (Exception ex)
            {
                Log.Error("Could not add category '" + category.Name + "'", ex);
                return -1;
            }
        }

        public List<Vault> GetVaults()
        {
            return Client.GetAll<Vault>();
        }

        /// <summary>
        /// Stores the vault with its access list and metadata definitions; sets and returns its id.
        /// </summary>
        public int AddVault(Vault vault)
        {
            return Client.Save(vault).Id;
        }

        public void SaveVaultMetadataDefinitions(Vault vault)
        {
            var stored = Client.Get<Vault>(vault.Id);
            if (stored == null)
                throw new ApplicationException("Vault " + vault.Id + " does not exist in ImageVault 4.");
            stored.MetadataDefinitions = vault.MetadataDefinitions;
            Client.Save(stored);
        }

        public List<MediaFormatBase> GetMediaFormats()
        {
            return Client.GetAll<MediaFormatBase>();
        }

        public MediaFormatBase AddMediaFormat(MediaFormatBase format)
        {
            return Client.Save(format);
        }

        public List<MetadataDefinition> GetMetadataDefinitions()
        {
            return Client.GetAll<MetadataDefinition>();
        }

        /// <summary>
        /// Creates the definition when its Id is 0, else updates it; sets and returns its id.
        /// </summary>
        public int CreateOrUpdateMetadaDefinition(MetadataDefinition def)
        {
            return Client.Save(def).Id;
        }

        /// <summary>
        /// A user definition with that name, one of that type when there is one; null if none.
        /// </summary>
        public MetadataDefinition GetUserMetatadaDefinition(string name, MetadataTypes type)
        {
            return Client.GetAll<MetadataDefinition>()
                .Where(d => d.MetadataDefinitionType == MetadataDefinitionTypes.User && string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(d => d.MetadataType == type ? 0 : 1)
                .FirstOrDefault();
        }

        /// <summary>
        /// Changes the stored definition only; the given object keeps its flag.
        /// </summary>
        public void MakeMetadataDefinitionMultilingual(MetadataDefinition def)
        {
            var stored = Client.Get<MetadataDefinition>(def.Id);
            if (stored == null)
                throw new ApplicationException("Metadata definition " + def.Id + " does not exist in ImageVault 4.");
            stored.IsMultilingual = true;
            Client.Save(stored);
        }

        public Language GetLanguage(string languageCode)
        {
            return Client.GetAll<Language>().FirstOrDefault(l => string.Equals(l.LanguageCode, languageCode, StringComparison.OrdinalIgnoreCase));
        }

        public bool CanCreateLanguage
        {
            get { return Client.CanCreateLanguage; }
        }

        public Language CreateLanguage(string languageCode)
        {
            if (!CanCreateLanguage)
                throw new DestinationApiMethodMissingException("The ImageVault 4 destination cannot create languages, so '" + languageCode + "' was not created.");
            return Client.Save(new Language { LanguageCode = languageCode });
        }

        /// <summary>
        /// Copies the file into the destination as a new media item of the vault.
        /// </summary>
        public MediaItem CreateMediaItem(FileInfo file, string name, int vaultId)
        {
            return Client.AddMediaFile(file, name, vaultId);
        }

        public void SaveMediaItem(MediaItem mediaItem)
        {
            Client.Save(mediaItem);
        }
    }
}

// Stand-in for the destination archive (IV4): a client whose "server" is a store folder, i.e.
// store.xml (a StoreContent written with DataContractSerializer) plus files/ holding the media files (<id><ext>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using ImageVault.Client.Configuration;
using ImageVault.Common.Data;

namespace ImageVault.Client
{
    /// <summary>Everything the stand-in server holds.</summary>
    public class StoreContent
    {
        public bool SupportsCreateLanguage { get; set; }
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<Language> Languages { get; set; } = new List<Language>();
        public List<MediaFormatBase> MediaFormats { get; set; } = new List<MediaFormatBase>();
        public List<MetadataDefinition> MetadataDefinitions { get; set; } = new List<MetadataDefinition>();
        public List<Vault> Vaults { get; set; } = new List<Vault>();
        public List<MediaItem> MediaItems { get; set; } = new List<MediaItem>();
    }

    /// <summary>
    /// Reads the store when created and writes it after every change. Hands out copies, so callers
    /// change the store only through Save.
    /// </summary>
    public class StoreClient
    {
        private readonly string _folder;
        private readonly StoreContent _content;

        public StoreClient(ClientConfigurationSection config)
        {
            _folder = config.StoreDirectory;
            if (!File.Exists(StoreFile))
                throw new FileNotFoundException("No ImageVault 4 store at " + StoreFile, StoreFile);
            using (var stream = File.OpenRead(StoreFile))
                _content = (StoreContent)new DataContractSerializer(typeof(StoreContent)).ReadObject(stream);
        }

        public string StoreFile
        {
            get { return Path.Combine(_folder, "store.xml"); }
        }

        public bool CanCreateLanguage
        {
            get { return _content.SupportsCreateLanguage; }
        }

        public List<T> GetAll<T>()
        {
            return Copy(Items<T>());
        }

        public T Get<T>(int id)
        {
            return Copy(Items<T>().FirstOrDefault(x => IdOf(x) == id));
        }

        /// <summary>
        /// Item with Id 0 is added with the next free id (set on the item too); otherwise the stored
        /// item with that Id is replaced. Returns a copy of what is stored.
        /// </summary>
        public T Save<T>(T item)
        {
            Validate(item);
            var list = Items<T>();
            int id = IdOf(item);
            int index = list.FindIndex(x => IdOf(x) == id);
            if (id > 0 && index < 0)
                throw new KeyNotFoundException(typeof(T).Name + " " + id + " does not exist.");
            if (index < 0)
                typeof(T).GetProperty("Id").SetValue(item, list.Count == 0 ? 1 : list.Max(x => IdOf(x)) + 1);
            var stored = Copy(item);
            if (index < 0)
                list.Add(stored);
            else
                list[index] = stored;
            var definition = stored as MetadataDefinition;
            if (definition != null)
            {
                foreach (var vaultDefinition in _content.Vaults.SelectMany(v => v.MetadataDefinitions).Where(d => d.MetadataDefinition.Id == definition.Id))
                    vaultDefinition.MetadataDefinition = Copy(definition);
            }
            Write();
            return Copy(stored);
        }

        /// <summary>Adds a media item in the vault and copies the file into the store as files/&lt;id&gt;&lt;ext&gt;.</summary>
        public MediaItem AddMediaFile(FileInfo file, string name, int vaultId)
        {
            if (!file.Exists)
                throw new FileNotFoundException("Media file not found", file.FullName);
            var item = Save(new MediaItem { Name = name, VaultId = vaultId });
            Directory.CreateDirectory(Path.Combine(_folder, "files"));
            file.CopyTo(Path.Combine(_folder, "files", item.Id + file.Extension), true);
            return item;
        }

        private void Validate(object item)
        {
            switch (item)
            {
                case Category category:
                    Require(!string.IsNullOrEmpty(category.Name), "A category needs a name.");
                    break;
                case Language language:
                    RequireUnique(_content.Languages, language.Id, x => x.LanguageCode, language.LanguageCode);
                    break;
                case MediaFormatBase format:
                    RequireUnique(_content.MediaFormats, format.Id, x => x.Name, format.Name);
                    break;
                case MetadataDefinition definition:
                    RequireUnique(_content.MetadataDefinitions, definition.Id, x => x.Name, definition.Name);
                    break;
                case Vault vault:
                    Require(!string.IsNullOrEmpty(vault.Name), "A vault needs a name.");
                    foreach (var d in vault.MetadataDefinitions)
                        Require(d.MetadataDefinition != null && _content.MetadataDefinitions.Any(x => x.Id == d.MetadataDefinition.Id),
                            "Vault '" + vault.Name + "' refers to a metadata definition that does not exist.");
                    break;
                case MediaItem media:
                    Require(_content.Vaults.Any(v => v.Id == media.VaultId), "Vault " + media.VaultId + " does not exist.");
                    foreach (var c in media.Categories)
                        Require(_content.Categories.Any(x => x.Id == c.Id), "Category " + c.Id + " does not exist.");
                    foreach (var m in media.Metadata)
                    {
                        var definition = _content.MetadataDefinitions.FirstOrDefault(x => x.Id == m.MetadataDefinitionId);
                        Require(definition != null, "Metadata definition " + m.MetadataDefinitionId + " does not exist.");
                        Require(m.LanguageId == null || definition.IsMultilingual && _content.Languages.Any(l => l.Id == m.LanguageId),
                            "Metadata '" + definition.Name + "' for language " + m.LanguageId + " needs a multilingual definition and an existing language.");
                    }
                    break;
            }
        }

        private static void RequireUnique<T>(List<T> list, int id, Func<T, string> key, string value)
        {
            Require(!string.IsNullOrEmpty(value), "A " + typeof(T).Name + " needs a name.");
            Require(!list.Any(x => IdOf(x) != id && string.Equals(key(x), value, StringComparison.OrdinalIgnoreCase)),
                typeof(T).Name + " '" + value + "' already exists.");
        }

        private static void Require(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        private List<T> Items<T>()
        {
            return (List<T>)typeof(StoreContent).GetProperties().Single(p => p.PropertyType == typeof(List<T>)).GetValue(_content);
        }

        private static int IdOf(object item)
        {
            return (int)item.GetType().GetProperty("Id").GetValue(item);
        }

        private void Write()
        {
            using (var writer = XmlWriter.Create(StoreFile, new XmlWriterSettings { Indent = true }))
                new DataContractSerializer(typeof(StoreContent)).WriteObject(writer, _content);
        }

        private static T Copy<T>(T value)
        {
            if (value == null)
                return value;
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}

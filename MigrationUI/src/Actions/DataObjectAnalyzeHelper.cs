/*
 * Checks or carries out the move of ImageVault 3 data objects into ImageVault 4 media items,
 * depending on the perform flag. ProcessAllDataObjects loads earlier vault, category and metadata
 * analysis results and makes sure two user metadata definitions exist. It then walks each data
 * object in turn, resolving its vault, file, categories and metadata. An object that fails any
 * stage is skipped with a logged error or warning. With perform false, destination writes are
 * replaced by log messages; with perform true, media items are created and recorded as
 * data-object-to-media-item mappings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using log4net;
using MigrationUI.Data;
using ImageVault.Common.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;
using Meridium.Lib.Reflection;

namespace MigrationUI.Actions
{
    public class DataObjectAnalyzeHelper
    {
        /// <summary>
        /// These are the names of the two user metadata definitions that hold, on each migrated
        /// media item, the source object's id and the user name it was added by.
        /// </summary>
        public const string MetadataIV3DataObjectId = "IV3_DataObjectId";
        public const string MetadataIV3AddedBy = "IV3_AddedBy";

        private readonly IAnalyseHost _analyseHost;
        /// <summary>
        /// When false, every destination write below is replaced by a log line that says what would
        /// happen.
        /// </summary>
        private readonly bool _perform;
        private readonly ILog _log;

        public DataObjectAnalyzeHelper(IAnalyseHost analyseHost, bool perform, ILog log)
        {
            _analyseHost = analyseHost;
            _perform = perform;
            _log = log;
        }

        /// <summary>
        /// Finds or prepares the Text definition for the source id. In a dry run a newly built
        /// definition is not saved, so its id is not one from the destination.
        /// </summary>
        public MetadataDefinition CheckDataObjectIdMetadataDefinition()
        {
            return GetOrCreateMetadataDefinition(MetadataTypes.Text, 
                MetadataIV3DataObjectId, "Contains DataObjectId from ImageVault 3 for migrated MediaItems.", false, false);
        }

        private MetadataDefinition CheckIv3AddedByMetadataDefinition()
        {
            return GetOrCreateMetadataDefinition(MetadataTypes.String,
                MetadataIV3AddedBy, "Contains AddedBy from ImageVault 3 for migrated MediaItems.", false, false);
        }

        /// <summary>
        /// Looks up a user definition by name and type, and if none exists builds one, saving it
        /// only when performing. An existing definition is reused even when it differs: a
        /// description mismatch logs a warning, and type, read-only or multilingual mismatches log
        /// errors, but none of them stops the reuse.
        /// </summary>
        private MetadataDefinition GetOrCreateMetadataDefinition(MetadataTypes metadataType, string name, string description, bool isMultilingual, bool isReadOnly)
        {
            MetadataDefinition metaDef = IvDestinationViaApi.Instance.GetUserMetatadaDefinition(name, metadataType);
            if (metaDef == null)
            {
                metaDef = new MetadataDefinition {
                    Name = name, 
                    Description = description, 
                    MetadataType = metadataType,
                    MetadataDefinitionType = MetadataDefinitionTypes.User, 
                    IsMultilingual = isMultilingual, 
                    IsReadOnly = isReadOnly
                };

                // The definition's id is read later only when performing, which is also the only
                // case in which it gets saved here.
                if (_perform)
                {
                    IvDestinationViaApi.Instance.CreateOrUpdateMetadaDefinition(metaDef);
                    _analyseHost.Log(Level.Info, "Created MetadataDefinition " + metaDef.Name);
                }
                else
                {
                    _analyseHost.Log(Level.Info, "ImageVault 4 MetadataDefinition \"" + metaDef.Name + "\" will be created.");
                }

            }
            else
            {
                if (metaDef.Description != description)
                {
                    _analyseHost.Log(Level.Warning, string.Format("MetadataDefinition description for '{0}' mismatch. Expected '{1}', was '{2}'", metaDef.Name, description, metaDef.Description));
                }
                if (metaDef.MetadataType != metadataType)
                {
                    _analyseHost.Log(Level.Error, string.Format("MetadataDefinition MetadataType for '{0}' mismatch. Expected '{1}', was '{2}'", metaDef.Name, metadataType, metaDef.MetadataType));
                }
                if (metaDef.IsReadOnly != isReadOnly)
                {
                    _analyseHost.Log(Level.Error, string.Format("MetadataDefinition IsReadonly for '{0}' mismatch. Expected '{1}', was '{2}'", metaDef.Name, isReadOnly, metaDef.IsReadOnly));
                }
                if (metaDef.IsMultilingual != isMultilingual)
                {
                    _analyseHost.Log(Level.Error, string.Format("MetadataDefinition IsMultilingual for '{0}' mismatch. Expected '{1}', was '{2}'", metaDef.Name, isMultilingual, metaDef.IsMultilingual));
                }
                _analyseHost.Log(Level.Info, "Reused MetadataDefinition " + metaDef.Name);
            }

            return metaDef;
        }

        /// <summary>
        /// Returns the mappings for created media items. In a dry run the result stays empty
        /// because mappings are added only after a save.
        /// </summary>
        public DataObjectMigrationData ProcessAllDataObjects()
        {
            // The vault data maps source albums to vaults, the category data maps albums and
            // categories to IV4 categories, and the metadata data maps IV3 metadata ids to IV4
            // definitions.
            var vaultData = AnalysisDataStore.Instance.Load<VaultAnalysisData>();
            var catData = AnalysisDataStore.Instance.Load<CategoryAnalysisData>();
            var metadataAnalysisData = AnalysisDataStore.Instance.Load<MetaDataAnalysisData>();

            var dataObjectIdMetaDataDefinition = CheckDataObjectIdMetadataDefinition();
            var iv3AddedByMetaDataDefinition = CheckIv3AddedByMetadataDefinition();

            // Holds the dry-run message about making a definition multilingual to once per
            // definition.
            var reportedMultilingual = new System.Collections.Generic.Dictionary<MetadataDefinition, bool>();

            var migrationData = new DataObjectMigrationData();
            // The language cache ignores case, so "en" and "EN" share one entry. Only languages
            // missing from the destination are added, so each missing one is created or reported
            // once per run, while languages found in the destination are fetched again each time.
            var iv4Languages = new System.Collections.Generic.Dictionary<string, Language>(StringComparer.InvariantCultureIgnoreCase);
            //load all Dataobjects from v3
            var list = IvSourceDb.Instance.GetDataObjectsForMigration();

            //Transform all dataObjects to IV4 Mediaitems
            for (int i = 0; i < list.Count; ++i)
            {
                var dataObject = list[i];
                // The count shown is 1-based, for example "Processing dataobject 1 of 250".
                _analyseHost.Status("Processing dataobject " + (i + 1) + " of " + list.Count);
                Vault v4Vault = null;
                // The vault is resolved only when performing. In a dry run v4Vault stays null, and
                // it is read only inside the later perform branch.
                if (_perform)
                {
                    // Takes the first vault migration whose source album id matches the object's
                    // album.
                    v4Vault = vaultData.VaultMigrations.Where(v => v.Iv3AlbumId == dataObject.AlbumId).Select(v => v.Vault).FirstOrDefault();
                    if (v4Vault == null)
                    {
                        _analyseHost.Error("Cannot migrate dataobject with id {0}. The source album ({1}) is not migrated to a vault.", dataObject.Id, dataObject.AlbumId);
                        continue;
                    }

                    // Adds the id definition to the vault and saves right away. Because the vault
                    // object comes from vaultData and lives for the whole loop, later objects in
                    // the same vault see the definition and skip this step.
                    if (v4Vault.MetadataDefinitions.All(m => m.MetadataDefinition.Id != dataObjectIdMetaDataDefinition.Id))
                    {
                        v4Vault.MetadataDefinitions.Add(new VaultMetadataDefinition { MetadataDefinition = dataObjectIdMetaDataDefinition} );
                        IvDestinationViaApi.Instance.SaveVaultMetadataDefinitions(v4Vault);
                        _log.Debug("Added metadatadefinition " + dataObjectIdMetaDataDefinition.Id + " to vault " + v4Vault.Id);
                    }

                    // The AddedBy definition gets the same once-per-vault treatment.
                    if (v4Vault.MetadataDefinitions.All(m => m.MetadataDefinition.Id != iv3AddedByMetaDataDefinition.Id))
                    {
                        v4Vault.MetadataDefinitions.Add(new VaultMetadataDefinition { MetadataDefinition = iv3AddedByMetaDataDefinition });
                        IvDestinationViaApi.Instance.SaveVaultMetadataDefinitions(v4Vault);
                        _log.Debug("Added metadatadefinition " + iv3AddedByMetaDataDefinition.Id + " to vault " + v4Vault.Id);
                    }
                }

                //find ur previously downloaded file
                var file = IvSourceDb.Instance.GetFile(dataObject);

                // A missing file is only a warning, unlike the other skip reasons, which are
                // errors.
                if (!file.Exists)
                {
                    _analyseHost.Warning("Cannot migrate dataobject with id {0}. File '{1}' does not exist.", dataObject.Id, file.FullName);
                    continue;
                }

                //categories
                var iv3Cat = catData.FindCategoryBySourceAlbumId(dataObject.AlbumId); //find Iv3Category for Album
                if (iv3Cat == null)
                {
                    _analyseHost.Error("Cannot migrate dataobject with id {0}. Missing analyzed category for Album with id {1}.", dataObject.Id, dataObject.AlbumId);
                    continue;
                }

                var cats = catData.GetIv4Categories(iv3Cat).ToList(); //find Iv4Category for Iv3Category and foreach of its children
                // The album must map to at least one IV4 category; an empty result skips the
                // object.
                if (cats.Count < 1)
                {
                    _analyseHost.Error("Cannot migrate dataobject with id {0}. Missing migrated category for Album with id {1}.", dataObject.Id, dataObject.AlbumId);
                    continue;
                }

                var objectCats = new System.Collections.Generic.List<Category>();
                // True while every category is found. One missing category sets
                // it false and the object is skipped, but only after every missing one has been
                // reported.
                bool allCategoriesFound = true;
                // Each category assigned directly to the object must also map. Mapped ones are
                // collected for the media item.
                foreach (ImageStoreNET.Classes.Data.Category iv3Category in dataObject.Categories)
                {
                    var cat = catData.GetIv4Category(iv3Category.Id);
                    if (cat == null)
                    {
                        _analyseHost.Error("Cannot migrate dataobject with id {0}. Missing migrated category for Iv3Category with id {1}.", dataObject.Id, iv3Category.Id);
                        allCategoriesFound = false;
                    }
                    else
                        objectCats.Add(cat);
                }

                if (!allCategoriesFound)
                    continue;

                var metadatums = new System.Collections.Generic.List<Metadata>();
                // True while all metadata is mapped. Each failure is logged and
                // the loop continues so every problem for the object is reported.
                bool allMetadataFound = true;
                foreach (ImageStoreNET.Classes.Data.MetaData md3 in dataObject.MetaData)
                {
                    // Takes the first metadata action whose IV3 metadata id matches this value's
                    // definition.
                    var mdMigration = metadataAnalysisData.ActionList.FirstOrDefault(a => a.Iv3MetaData.MetaDataId == md3.MetaDataId);

                    if (mdMigration == null)
                    {
                        _analyseHost.Error("Cannot migrate dataobject with id {0}. Missing migrated metadata definition for Iv3Metadata with id {1}.", dataObject.Id, md3.MetaDataId);
                        allMetadataFound = false;
                        continue;                        
                    }

                    var iv4MetaDef = mdMigration.Iv4MetaDataDefinition;
                    // In a dry run an unsaved definition is accepted. When performing, an id of
                    // zero or less counts as not yet saved and fails the object.
                    if (iv4MetaDef == null || (_perform && iv4MetaDef.Id <= 0))
                    {
                        _analyseHost.Error("Cannot migrate dataobject with id {0}. Missing migrated and persisted metadata definition for Iv3Metadata with id {1}.", dataObject.Id, md3.MetaDataId);
                        allMetadataFound = false;
                        continue;                        
                    }
                    
                    try
                    {
                        // The value read with a null language key becomes a metadatum with no
                        // language, and an empty value adds nothing here. Date-time definitions
                        // parse the text with DateTime.Parse; a parse failure lands in the catch
                        // below and fails the object.
                        var value = md3[null];
                        if (!string.IsNullOrEmpty(value))
                        {
                            var metadatum = Metadata.CreateInstance(iv4MetaDef, null, false, false);
                            if (metadatum.GetType() == typeof(MetadataDateTime))
                            {
                                metadatum.Value = DateTime.Parse(value);
                            }
                            else
                            {
                                metadatum.Value = value;
                            }

                            metadatums.Add(metadatum);
                        }

                        // Lists the language codes md3 holds values for, by calling
                        // GetDefinedLanguages through reflection on md3's runtime type.
                        var definedLanguages = ReflectionUtil.InvokeMethod(md3.GetType(), "GetDefinedLanguages", md3) as System.Collections.Generic.List<string>; //get all translated
                        foreach (string s in definedLanguages)
                        {
                            // Empty language codes and empty translations are skipped, so they
                            // never create languages or change a definition.
                            if (string.IsNullOrEmpty(s))
                            {
                                continue;
                            }
                            string translatedValue = md3[s];
                            if (string.IsNullOrEmpty(translatedValue))
                            {
                                continue;
                            }
                            Language lang;
                            if (iv4Languages.ContainsKey(s))
                            {
                                lang = iv4Languages[s];
                            }
                            else
                            {
                                lang = IvDestinationViaApi.Instance.GetLanguage(s);
                                if (lang == null)
                                {
                                    if (_perform)
                                    {
                                        _analyseHost.Log(Level.Info, "Creating language for languageCode '" + s + "'");
                                        lang = IvDestinationViaApi.Instance.CreateLanguage(s);
                                    }
                                    else
                                    {
                                        if (IvDestinationViaApi.Instance.CanCreateLanguage)
                                        {
                                            _analyseHost.Log(Level.Info, "Will create language for languageCode '" + s + "'");
                                        }
                                        else
                                        {
                                            _analyseHost.Log(Level.Error, "Cannot create language '" + s + "'. Metadata for this language will not be migrated. Upgrade ImageVault to v4.1.30.1863 or later to allow this or add the language manually in the database.");
                                        }
                                        lang = new Language
                                        {
                                            LanguageCode = s
                                        };
                                    }

                                    iv4Languages.Add(s, lang);
                                }
                            }

                            // A translated value on a definition that is not multilingual makes
                            // that definition multilingual, but the destination is changed only
                            // when performing.
                            if (!iv4MetaDef.IsMultilingual)
                            {
                                if (_perform)
                                {
                                    _analyseHost.Log(Level.Info, "Making metadata definition '" + iv4MetaDef.Name + "' multilingual");
                                    IvDestinationViaApi.Instance.MakeMetadataDefinitionMultilingual(iv4MetaDef);
                                }
                                else
                                {
                                    // The dictionary check keeps this message to the first
                                    // translated value seen for each definition.
                                    if (!reportedMultilingual.ContainsKey(iv4MetaDef) || !reportedMultilingual[iv4MetaDef])
                                    {
                                        _analyseHost.Log(Level.Info, "Will make metadata definition '" + iv4MetaDef.Name + "' multilingual");
                                        reportedMultilingual.Add(iv4MetaDef, true);
                                    }
                                }
                                
                            }

                            // The translated metadatum is tied to the language id, so it sits
                            // beside the language-free value added earlier for the same
                            // definition.
                            var translatedMetadatum = Metadata.CreateInstance(iv4MetaDef, lang.Id, false, false);
                            translatedMetadatum.Value = translatedValue;
                            metadatums.Add(translatedMetadatum);

                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while converting this value is logged with the definition
                        // name, value and id. The object is marked failed, but its remaining
                        // metadata is still checked so every problem gets reported.
                        string msg = string.Format("Error creating IV4 metadata({3}). Name: '{0}' Value: '{1}'. {2}", md3.Name, md3.Value, ex.Message, md3.MetaDataId);
                        _log.Error(msg, ex);
                        _analyseHost.Error("Cannot migrate dataobject with id {0}. {1}", dataObject.Id, msg);
                        allMetadataFound = false;
                        continue;
                    }
                }

                if (!allMetadataFound)
                    continue;

                string filename;
                // The original name keeps its base but takes the stored file's extension. For
                // example, "photo.tif" with a ".jpg" file becomes "photo.jpg", and "a.tif.tif"
                // becomes "a.tif.jpg".
                string oldExtension = System.IO.Path.GetExtension(dataObject.OriginalFilename);
                // With no extension the stored file's extension is simply appended, so "scan" with
                // a ".jpg" file becomes "scan.jpg".
                if (string.IsNullOrEmpty(oldExtension))
                {
                    filename = dataObject.OriginalFilename + file.Extension;
                }
                else
                {
                    filename = dataObject.OriginalFilename.Substring(0, dataObject.OriginalFilename.Length - oldExtension.Length) + file.Extension;
                }

                if (_perform)
                {
                    // The file is uploaded into the vault found earlier, which is not null here
                    // because a missing vault skipped the object.
                    MediaItem iv4MediaItem = IvDestinationViaApi.Instance.CreateMediaItem(file, filename , v4Vault.Id);

                    // The item's category list is the album's mapped categories followed by the
                    // object's own; AddRange extends the cats list itself, and duplicates are
                    // kept.
                    iv4MediaItem.Categories = cats;
                    iv4MediaItem.Categories.AddRange(objectCats);

                    // The source id and the IV3 user name are appended to the converted metadata
                    // before the whole list is assigned to the item.
                    var dataObjectId = Metadata.CreateInstance(dataObjectIdMetaDataDefinition, null, false, false, false, true);
                    dataObjectId.Value = dataObject.Id;
                    metadatums.Add(dataObjectId);

                    var addedBy = Metadata.CreateInstance(iv3AddedByMetaDataDefinition, null, false, false, false, true);
                    addedBy.Value = dataObject.UserName;
                    metadatums.Add(addedBy);

                    iv4MediaItem.Metadata = metadatums;
                    IvDestinationViaApi.Instance.SaveMediaItem(iv4MediaItem); // create the mediaitem!

                    // The mapping is recorded only after the item has been saved, using the item's
                    // Id at that point.
                    migrationData.Mappings.Add(new DataObjectMapping  // make a note of the mapping
                    {
                        DataObjectId = dataObject.Id,
                        MediaItemId = iv4MediaItem.Id
                    });
                }
            }

            return migrationData;
        }
    }
}

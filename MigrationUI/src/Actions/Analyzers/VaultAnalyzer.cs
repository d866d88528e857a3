/*
 * Plans IV4 vaults from IV3 albums. Albums with the same set of rights and album metadata settings
 * share one vault, so each distinct combination yields one vault, and later matching albums reuse
 * it. For each album, Analyze reads its rights from the source database, builds a
 * RightsAndMetaData key and checks it against the combinations seen so far. A new key gets a vault
 * from CreateVault, which is passed to OnAddNew. The vault's id is then recovered by comparing
 * target vault ids before and after. RightsAndMetaComparer gives the keys order-independent,
 * case-insensitive equality. The stored metadata plan supplies each vault's metadata definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;
using AlbumRights = ImageStoreNET.Classes.Data.AlbumRights;

namespace MigrationUI.Actions.Analyzers
{
    public class VaultAnalyzer : AnalyzerBase<Iv3Album, Vault>
    {
        /// <summary>
        /// The set and the mapper share one comparer, so a combination the set rejects is looked up
        /// in the mapper with the same equality.
        /// </summary>
        private readonly HashSet<RightsAndMetaData> _rightsAndMetaCombination =
            new HashSet<RightsAndMetaData>(new RightsAndMetaComparer());

        /// <summary>
        /// Loaded once when the analyzer is constructed, so the metadata plan must already be
        /// stored before a VaultAnalyzer is created. CreateVault allows for it being null.
        /// </summary>
        private readonly MetaDataAnalysisData _metaDataAnalysisData =
            AnalysisDataStore.Instance.Load<MetaDataAnalysisData>();

        private readonly Dictionary<RightsAndMetaData, Vault> _rightsAndMetaVaultMapper =
            new Dictionary<RightsAndMetaData, Vault>(new RightsAndMetaComparer());

        public VaultAnalyzer(IAnalyseHost analyseHost) : base(analyseHost)
        {
        }

        /// <summary>
        /// Only Perform makes CreateVault throw when an album has metadata but no metadata plan is
        /// stored.
        /// </summary>
        public ActionTypeEnum ActionType { get; set; }

        public override void Analyze(Iv3Album album)
        {
            var albumRights = IvSourceDb.Instance.GetAlbumRights(album.Id).ToList();
            var iv3MetaDataList = new List<Iv3MetaData>();

            MetaDataList metaDataList = album.MetaData;
            foreach (MetaData metaData in metaDataList)
            {
                iv3MetaDataList.Add(new Iv3MetaData(metaData));
            }

            var rightsAndMeta = new RightsAndMetaData
            {
                AlbumRightsList = albumRights,
                MetaDataList = iv3MetaDataList
            };

            // HashSet.Add returns false when an equal combination exists (see
            // RightsAndMetaComparer).
            var added = _rightsAndMetaCombination.Add(rightsAndMeta);
            if (added)
            {
                Vault v = CreateVault(rightsAndMeta, album.Name);
                // Ids are captured before OnAddNew. After TargetValues is reloaded, the id that
                // was not there before is taken as the new vault's id.
                var previousVaultIds = TargetValues.Select(x => x.Id).ToList();

                OnAddNew(album, v);

                RefreshTargetValues(out TargetValues);

                // If several ids appeared, the first is used. If none appeared, the vault gets the
                // default id value.
                var newlyCreatedVaultId = TargetValues.Select(x => x.Id).Except(previousVaultIds).FirstOrDefault();

                v.Id = newlyCreatedVaultId;

                _rightsAndMetaVaultMapper.Add(rightsAndMeta, v);
            }
            else
            {
                // Matches with the same comparer as the set.
                Vault v = _rightsAndMetaVaultMapper[rightsAndMeta];
                OnUseExisting(album, v);
            }
        }

        private Vault CreateVault(RightsAndMetaData rightsAndMeta, string albumName)
        {
            var v = new Vault();
            v.Name = albumName;

            // With album metadata but no usable metadata plan, Perform throws, and any other mode
            // leaves MetadataDefinitions unset. Otherwise, including albums with no metadata, the
            // list is created and filled.
            if (rightsAndMeta.MetaDataList.Count > 0 && (_metaDataAnalysisData == null ||
                                                         _metaDataAnalysisData.ActionList == null ||
                                                         _metaDataAnalysisData.ActionList.Count < 1))
            {
                if (ActionType == ActionTypeEnum.Perform)
                {
                    throw new Exception(String.Format("MetaData has not been stored for album \"{0}\".", albumName));
                }
            }
            else
            {
                v.MetadataDefinitions = new List<VaultMetadataDefinition>();
                foreach (Iv3MetaData iv3Md in rightsAndMeta.MetaDataList)
                {
                    // Single throws unless exactly one planned migration has this metadata id, so
                    // the plan must cover each album metadata definition exactly once.
                    MetaDataMigration iv3MdMigration =
                        _metaDataAnalysisData.ActionList.Single(x => x.Iv3MetaData.MetaDataId == iv3Md.MetaDataId);
                    var vaultMdDef = new VaultMetadataDefinition()
                    {
                        IsMandatory = iv3Md.AlbumMustBeEntered,
                        MetadataDefinition = iv3MdMigration.Iv4MetaDataDefinition
                    };

                    v.MetadataDefinitions.Add(vaultMdDef);
                }
            }

            // Each IV3 rights entry becomes one access entry for its user name, with the role from
            // GetVaultRoleFromIv3.
            foreach (AlbumRights rights in rightsAndMeta.AlbumRightsList)
            {
                var vaultAccess = new VaultAccess();
                vaultAccess.Identity = rights.Username;
                vaultAccess.Role = GetVaultRoleFromIv3(rights.Rights);
                v.AccessList.Add(vaultAccess);
            }

            return v;
        }

        public VaultRoles GetVaultRoleFromIv3(int rights)
        {
            var result = VaultRoles.None;
            // Only the low eight bits are read as EffectiveAlbumRights. Manage alone gives
            // Administrate. Otherwise roles add up: Read plus EditMetaData gives FullControl |
            // Read, and none of the checked flags gives None.
            var currentRights = (EffectiveAlbumRights) (rights & 0xFF);
            if ((currentRights & EffectiveAlbumRights.Manage) == EffectiveAlbumRights.Manage)
            {
                result = VaultRoles.Administrate;
            }
            else
            {
                if ((currentRights & EffectiveAlbumRights.Administrate) == EffectiveAlbumRights.Administrate)
                    result |= VaultRoles.Administrate;

                if ((currentRights & EffectiveAlbumRights.Write) == EffectiveAlbumRights.Write ||
                    (currentRights & EffectiveAlbumRights.CreateMasters) == EffectiveAlbumRights.CreateMasters ||
                    (currentRights & EffectiveAlbumRights.EditMetaData) == EffectiveAlbumRights.EditMetaData)
                    result |= VaultRoles.FullControl;

                if ((currentRights & EffectiveAlbumRights.Read) == EffectiveAlbumRights.Read ||
                    (currentRights & EffectiveAlbumRights.ViewOnline) == EffectiveAlbumRights.ViewOnline)
                    result |= VaultRoles.Read;
            }

            return result;
        }
    }

    public class RightsAndMetaData
    {
        public List<AlbumRights> AlbumRightsList { get; set; }
        public List<Iv3MetaData> MetaDataList { get; set; }

        public override int GetHashCode()
        {
            // Summing the per-item hashes makes the result independent of list order. Different
            // combinations can still collide; RightsAndMetaComparer.Equals tells them apart. Ordinal
            // hashing, since Mono's culture-aware hash is a small sum that collides for common rights.
            int result = 42;
            foreach (var metaData in MetaDataList)
            {
                // Fields are joined here without separators, unlike the comparer keys. Keys that
                // are equal ignoring case still give equal joined strings, so equal objects get
                // equal hashes.
                result += StringComparer.OrdinalIgnoreCase.GetHashCode(metaData.MetaDataId +
                                                                                metaData.AlbumMustBeEntered.ToString() +
                                                                                metaData.MustBeEntered.ToString());
            }

            foreach (var rights in AlbumRightsList)
            {
                result +=
                    StringComparer.OrdinalIgnoreCase.GetHashCode(rights.Rights + rights.Username +
                                                                          rights.IsUser.ToString());
            }

            return result;
        }
    }

    public class RightsAndMetaComparer : IEqualityComparer<RightsAndMetaData>
    {
        /// <summary>
        /// Equal when both hold the same metadata settings and rights entries, in any order, so a
        /// hash collision does not merge unrelated albums into one vault.
        /// </summary>
        public bool Equals(RightsAndMetaData x, RightsAndMetaData y)
        {
            // Both sequences are sorted before comparing, so duplicates count: two identical
            // rights entries do not equal one. A null list on either side throws.
            return Keys(x).SequenceEqual(Keys(y), StringComparer.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> Keys(RightsAndMetaData data)
        {
            return data.MetaDataList.Select(m => "metadata|" + m.MetaDataId + "|" + m.AlbumMustBeEntered + "|" + m.MustBeEntered)
                .Concat(data.AlbumRightsList.Select(r => "rights|" + r.Rights + "|" + r.Username + "|" + r.IsUser))
                .OrderBy(key => key, StringComparer.OrdinalIgnoreCase);
        }

        public int GetHashCode(RightsAndMetaData obj)
        {
            // Delegates to RightsAndMetaData.GetHashCode, which sums over the same fields the keys
            // use.
            return obj.GetHashCode();
        }
    }
}

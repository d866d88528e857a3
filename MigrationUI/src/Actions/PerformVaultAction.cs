using System.Collections.Generic;
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    /// <summary>
    /// Runs after the metadata step (20), since the vaults take the metadata definitions created
    /// there, and before the data objects (40), which are put in the vaults stored here.
    /// </summary>
    [ActionDefinition(ActionTypeEnum.Perform, 25, "Perform Vault migration.")]
    public class PerformVaultAction : ActionBase
    {
        private IAnalyseHost _analyseHost;
        private VaultAnalysisData _vaultAnalysisData;

        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            _vaultAnalysisData = new VaultAnalysisData { VaultMigrations = new List<VaultMigration>() };
            List<Iv3Album> iv3Albums = IvSourceDb.Instance.GetAlbums().ToList();

            var vaultAnalyzer = new VaultAnalyzer(analyseHost)
            {
                TargetValues = IvDestinationViaApi.Instance.GetVaults(),
                AddNew = AddNew,
                UseExisting = UseExisting,
                RefreshTargetValues = RefreshVaults,
                ActionType = ActionType
            };

            for (int i = 0; i < iv3Albums.Count; i++)
            {
                analyseHost.Status("Migrating album " + (i + 1) + " of " + iv3Albums.Count);
                // Top-level albums get no vault, as in the analysis.
                if (iv3Albums[i].ParentAlbum == null)
                    continue;
                vaultAnalyzer.Analyze(iv3Albums[i]);
            }

            AnalysisDataStore.Instance.Store(_vaultAnalysisData);
            AnalysisDataStore.Instance.Export(_vaultAnalysisData);
        }

        private void AddNew(Iv3Album iv3Album, Vault vault)
        {
            IvDestinationViaApi.Instance.AddVault(vault);
            _analyseHost.Log(Level.Info, "Created ImageVault 4 Vault \"" + vault.Name + "\".");
            AddMigration(iv3Album, vault, MigrationOperation.Add);
        }

        private void UseExisting(Iv3Album iv3Album, Vault vault)
        {
            Log.Info("Vault \"" + vault.Name + "\" is used for album \"" + iv3Album.Name + "\".");
            AddMigration(iv3Album, vault, MigrationOperation.Reuse);
        }

        private void AddMigration(Iv3Album iv3Album, Vault vault, MigrationOperation operation)
        {
            _vaultAnalysisData.VaultMigrations.Add(new VaultMigration
            {
                Operation = operation,
                Iv3AlbumName = iv3Album.Name,
                Iv3AlbumId = iv3Album.Id,
                Vault = vault
            });
        }

        /// <summary>
        /// Reads the vaults from IV4, so the analyzer finds the id of the vault just created.
        /// </summary>
        private void RefreshVaults(out List<Vault> vaults)
        {
            vaults = IvDestinationViaApi.Instance.GetVaults();
        }
    }
}

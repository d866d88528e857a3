/*
 * Plans which ImageVault 4 vaults will be reused or created for ImageVault 3 albums. Execute loads
 * the albums and the destination's vaults, gives the vault list to a VaultAnalyzer and runs it on
 * every album that has a parent album, reporting progress to the host. Vaults the analyzer decides
 * to create are appended to the shared vault list, and RefreshVaults hands that same list back.
 * Later albums are therefore analyzed against both existing and planned vaults.
 */
using System.Collections.Generic;
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Analyze, 5, "Analyze Vault creation.")]
    public class AnalyzeVaultAction : ActionBase
    {
        private List<Vault> _vaultList = new List<Vault>();
        private IAnalyseHost _analyseHost;
        private Dictionary<Iv3Album, Vault> _albumVaultMapper;
        public Dictionary<Iv3Album, Vault> AlbumVaultMapper { get { return _albumVaultMapper; } set { _albumVaultMapper = value; } }

        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            List<Iv3Album> iv3Albums = IvSourceDb.Instance.GetAlbums().ToList();
            _vaultList = IvDestinationViaApi.Instance.GetVaults().ToList();

            VaultAnalyzer vaultAnalyzer = new VaultAnalyzer(analyseHost)
            {
                TargetValues = _vaultList,
                AddNew = AddNew,
                Info = Info,
                UseExisting = UseExisting,
                Warning = Warning,
                RefreshTargetValues = RefreshVaults,
                ActionType = ActionType
            };

            for (int i = 0; i < iv3Albums.Count; i++)
            {
                // Progress is 1-based: the third of ten albums shows "Parsing album 3 of 10".
                analyseHost.Status("Parsing album " + (i + 1) + " of " + iv3Albums.Count);
                Iv3Album album = iv3Albums[i];
                // Albums with no parent album are not analyzed, though they still count toward the
                // progress total.
                if (album.ParentAlbum == null)
                    continue;
                vaultAnalyzer.Analyze(album);
            }
        }

        private void AddNew(Iv3Album iv3Album, Vault vault)
        {
            _analyseHost.Log(Level.Info, "ImageVault 4 Vault \"" + vault.Name + "\" will be created.");
            _vaultList.Add(vault);
        }

        private void Info(Iv3Album iv3Album, string infoMessage)
        {
            _analyseHost.Log(Level.Info, infoMessage);
        }

        private void UseExisting(Iv3Album iv3Album, Vault vault)
        {
            _analyseHost.Log(Level.Info, "ImageVault 4 Vault \"" + vault.Name + "\" will be reused for ImageVault 3 Album \"" + iv3Album.Name + "\".");
        }

        private void Warning(Iv3Album iv3Album, AnalyzerWarnings warnings)
        {

        }

        private void RefreshVaults(out List<Vault> vaults)
        {
            // Hands back the live list rather than a new one, so vaults added by AddNew are
            // visible on the next refresh.
            vaults = _vaultList;
        }

    }
}

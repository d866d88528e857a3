/*
 * Describes planned vault migrations as a list of entries. Each entry ties one IV3 album, by name
 * and id, to its IV4 vault and the operation chosen for it.
 */
using System.Collections.Generic;
using ImageVault.Common.Data;
using MigrationUI.Data.Iv3;

namespace MigrationUI.Data
{
    public class VaultAnalysisData : AnalysisData
    {
        private List<VaultMigration> _vaultMigrations;

        /// <summary>
        /// No default list is created, so this is null until assigned.
        /// </summary>
        public List<VaultMigration> VaultMigrations
        {
            get { return _vaultMigrations; }
            set { _vaultMigrations = value; }
        }
    }

    public class VaultMigration
    {
        /// <summary>
        /// Plain backing fields with no checks: any value, null included, is stored as given.
        /// </summary>
        private MigrationOperation _operation;
        private string _iv3AlbumName;
        private int _iv3AlbumId;
        private Vault _vault;

        public MigrationOperation Operation
        {
            get { return _operation; }
            set { _operation = value; }
        }

        /// <summary>
        /// Originating IV3 Album Name
        /// </summary>
        public string Iv3AlbumName
        {
            get { return _iv3AlbumName; }
            set { _iv3AlbumName = value; }
        }

        /// <summary>
        /// Originating IV3 Album Id
        /// </summary>
        public int Iv3AlbumId
        {
            get { return _iv3AlbumId; }
            set { _iv3AlbumId = value; }
        }

        public Vault Vault
        {
            get { return _vault; }
            set { _vault = value; }
        }
    }
}

/*
 * Holds the metadata part of the analysis plan, pairing each IV3 metadata definition with its
 * chosen IV4 definition and operation. RefreshOrAdd keys entries by the source MetaDataId, so
 * analyzing the same source definition again overwrites its entry instead of adding another.
 */
using System.Collections.Generic;
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Data.Iv3;

namespace MigrationUI.Data
{
    /// <summary>
    /// One migration per source metadata definition.
    /// </summary>
    public class MetaDataAnalysisData : AnalysisData
    {
        public List<MetaDataMigration> ActionList { get; set; }

        public MetaDataAnalysisData()
        {
            ActionList = new List<MetaDataMigration>();
        }

        /// <summary>
        /// Replaces the entry of the same source definition, or adds one.
        /// </summary>
        public void RefreshOrAdd(Iv3MetaData iv3MetaData, MigrationOperation operation, MetadataDefinition definition)
        {
            // Matching is by id only. For example, two calls for id 7 leave one entry that holds
            // the second call's three values.
            MetaDataMigration migration = ActionList.FirstOrDefault(m => m.Iv3MetaData.MetaDataId == iv3MetaData.MetaDataId);
            if (migration == null)
            {
                migration = new MetaDataMigration();
                ActionList.Add(migration);
            }
            migration.Iv3MetaData = iv3MetaData;
            migration.Operation = operation;
            migration.Iv4MetaDataDefinition = definition;
        }
    }

    public class MetaDataMigration
    {
        public Iv3MetaData Iv3MetaData { get; set; }
        public MetadataDefinition Iv4MetaDataDefinition { get; set; }
        public MigrationOperation Operation { get; set; }
    }
}

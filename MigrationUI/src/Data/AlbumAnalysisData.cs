using ImageStoreNET.Classes.Data;

namespace MigrationUI.Data
{
    /// <summary>
    /// Contains the analyzed data for Album migration
    /// </summary>
    public class AlbumAnalysisData : AnalysisData
    {
        /// <summary>
        /// One entry per migrated album; null until filled by the analysis.
        /// </summary>
        public AlbumMapping[] Mappings;
    }

    public class AlbumMapping
    {
        /// <summary>
        /// The album id in IV3
        /// </summary>
        public int AlbumId;

        /// <summary>
        /// The valut id in IV4
        /// </summary>
        public int VaultId;

        /// <summary>
        /// The id of Categories connected to albums by CategorySet-rules
        /// </summary>
        public int[] CategoryIds;
    }
}

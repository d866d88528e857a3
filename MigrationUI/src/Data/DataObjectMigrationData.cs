/*
 * Records which media item each migrated data object became.
 */
using System.Collections.Generic;

namespace MigrationUI.Data
{
    public class DataObjectMigrationData : AnalysisData
    {
        /// <summary>
        /// The getter never returns null: a null list, whether set or initial, is replaced by a new
        /// empty list on read.
        /// </summary>
        public List<DataObjectMapping> Mappings { get { return _mappings ?? (_mappings = new List<DataObjectMapping>()); } set { _mappings = value; } }
        private List<DataObjectMapping> _mappings;
    }

    public class DataObjectMapping
    {
        public int DataObjectId { get; set; }
        public int MediaItemId { get; set; }
    }
}

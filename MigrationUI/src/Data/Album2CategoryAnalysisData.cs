/*
 * Holds the category trees generated from albums and logs them.
 */
using System.Collections.Generic;
using log4net;
using MigrationUI.Data.Iv3;

namespace MigrationUI.Data
{
    /// <summary>
    /// The categories generated from the source albums, top-level ones with the others nested.
    /// </summary>
    public class Album2CategoryAnalysisData : AnalysisData
    {
        public List<Iv3Category> GeneratedCategories { get; set; }

        public Album2CategoryAnalysisData()
        {
            GeneratedCategories = new List<Iv3Category>();
        }

        public void Dump(ILog log)
        {
            Dump(log, GeneratedCategories, "");
        }

        /// <summary>
        /// Dump walks each tree depth-first, adding two spaces of indent per level. For example,
        /// "Summer (album 2)" is followed by "  Beach (album 5)".
        /// </summary>
        private static void Dump(ILog log, IEnumerable<Iv3Category> categories, string indent)
        {
            foreach (Iv3Category category in categories)
            {
                log.Info(indent + category.Name + " (album " + category.SourceAlbumId + ")");
                Dump(log, category.Categories, indent + "  ");
            }
        }
    }
}

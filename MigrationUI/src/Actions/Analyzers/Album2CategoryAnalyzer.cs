/*
 * Builds one category per album. Child categories are linked under their parent album's category.
 */
using System.Collections.Generic;
using System.Linq;
using MigrationUI.Data.Iv3;

namespace MigrationUI.Actions.Analyzers
{
    /// <summary>
    /// Makes one category per album, nested as the albums are; each top-level category is
    /// reported through AddNew.
    /// </summary>
    public class Album2CategoryAnalyzer : AnalyzerBase<List<Iv3Album>, Iv3Category>
    {
        public Album2CategoryAnalyzer(IAnalyseHost analyseHost) : base(analyseHost)
        {
        }

        public override void Analyze(List<Iv3Album> albums)
        {
            // Every category is created before any linking, so the album order in the list does
            // not matter. Duplicate album ids make ToDictionary throw ArgumentException.
            Dictionary<int, Iv3Category> categories = albums.ToDictionary(album => album.Id,
                album => new Iv3Category { Name = album.Name, SourceAlbumId = album.Id });

            foreach (Iv3Album album in albums)
            {
                Iv3Category parent;
                // An album that names itself as parent, or whose parent is not in the list, is
                // treated as top-level.
                if (album.ParentAlbumId != album.Id && categories.TryGetValue(album.ParentAlbumId, out parent))
                {
                    parent.Categories.Add(categories[album.Id]);
                }
                else
                {
                    // Only top-level categories are reported. The whole album list is passed as
                    // the source, and nested categories are reached through their parents'
                    // Categories.
                    OnAddNew(albums, categories[album.Id]);
                }
            }
        }
    }
}

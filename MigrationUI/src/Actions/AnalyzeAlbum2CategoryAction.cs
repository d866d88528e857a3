/*
 * Builds the album-to-category analysis. It loads the source albums through the API and runs them
 * through an analyzer whose AddNew callback collects each generated category into a fresh data
 * object. That data is then logged, stored and exported.
 */
using System.Collections.Generic;
using System.Linq;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition( ActionTypeEnum.Analyze, 3, "Analyze categories, adhearing from albums.")]
    public class AnalyzeAlbum2CategoryAction : ActionBase
    {
        private List<Iv3Album> _listAlbums;
        private Album2CategoryAnalysisData _data;

        public override void Execute(IAnalyseHost analyseHost)
        {
            _data = new Album2CategoryAnalysisData();
            _listAlbums = IvSourceDb.Instance.GetAlbumsViaApi().ToList(); 

            var analyzer = new Album2CategoryAnalyzer(analyseHost)
                {
                    AddNew = AddNew,
                    TargetValues = new List<Iv3Category>()
                };

            analyzer.Analyze(_listAlbums);
            _data.Dump(Log);

            AnalysisDataStore.Instance.Store(_data);
            AnalysisDataStore.Instance.Export(_data);
        }

        /// <summary>
        /// This callback ignores the album list and keeps only the category. It relies on Execute
        /// having created _data before Analyze runs.
        /// </summary>
        private void AddNew(List<Iv3Album> list, Iv3Category cat)
        {
            _data.GeneratedCategories.Add(cat);
        }
    }
}

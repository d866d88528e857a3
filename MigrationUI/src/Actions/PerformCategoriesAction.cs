/*
 * Loads the category analysis an earlier step stored and creates categories in the destination. It
 * creates each top-level category planned as Add and each nested category whose destination id is
 * not positive, at any depth. Results go to the host's log: an error per failure, info per
 * success. Afterwards the same analysis object is stored in memory again and exported to XML.
 */
using System;
using System.Collections.Generic;
using ImageVault.Common.Data;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    /// <summary>
    /// Creates the categories the analysis marked Add, and the new nested ones, then stores the
    /// analysis with their ids for the data object step (40).
    /// </summary>
    [ActionDefinition(ActionTypeEnum.Perform, 30, "Perform Category migration.")]
    public class PerformCategoriesAction : ActionBase
    {
        private IAnalyseHost _analyseHost;

        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            // Load returns null when no earlier step stored a CategoryAnalysisData in this
            // process, so the step stops here.
            CategoryAnalysisData categoryAnalysisData = AnalysisDataStore.Instance.Load<CategoryAnalysisData>();
            if (categoryAnalysisData == null)
                throw new Exception("CategoryAnalysisData could not be loaded...");

            foreach (KeyValuePair<Iv3Category, MigrationOperation> operation in categoryAnalysisData.Operation)
            {
                // CategoryMap holds the destination category planned for each top-level source
                // category.
                if (operation.Value == MigrationOperation.Add)
                    CreateCategory(categoryAnalysisData.CategoryMap[operation.Key]);
                // Nested categories are walked whether their top-level category was added or
                // reused.
                CreateNestedCategories(operation.Key.Categories);
            }

            // Store replaces the in-memory entry for the type, and Export writes
            // CategoryAnalysisData.xml to the export path.
            AnalysisDataStore.Instance.Store(categoryAnalysisData);
            AnalysisDataStore.Instance.Export(categoryAnalysisData);
        }

        private void CreateNestedCategories(IEnumerable<Iv3Category> categories)
        {
            foreach (Iv3Category category in categories)
            {
                // An id of 0 or less marks a destination category that does not exist yet. Reused
                // categories are skipped. Iv4Cat must already be set for every nested category.
                if (category.Iv4Cat.Id <= 0)
                    CreateCategory(category.Iv4Cat);
                CreateNestedCategories(category.Categories);
            }
        }

        private void CreateCategory(Category category)
        {
            // A negative result from AddCategory counts as a failure. It is logged, and the loop
            // goes on with the remaining categories.
            if (IvDestinationViaApi.Instance.AddCategory(category) < 0)
            {
                _analyseHost.Error("Category \"{0}\" could not be created.", category.Name);
                return;
            }
            _analyseHost.Log(Level.Info, "Created category \"" + category.Name + "\".");
        }
    }
}

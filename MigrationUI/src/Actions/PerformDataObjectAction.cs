/*
 * Runs the data-object migration in perform mode through DataObjectAnalyzeHelper, then stores and
 * exports the resulting DataObjectMigrationData. At priority 40 it comes after Perform actions
 * with lower values, such as conversion formats at 16.
 */
using ImageVault.Common.Data;
using log4net;
using MigrationUI.Data;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Perform, 40, "Perform DataObject migration.")]
    public class PerformDataObjectAction : ActionBase
    {
        public override void Execute(IAnalyseHost analyseHost)
        {
            // True selects perform mode: the media items are created in the destination.
            var helper = new DataObjectAnalyzeHelper(analyseHost, true, Log);

            DataObjectMigrationData results = helper.ProcessAllDataObjects();
            AnalysisDataStore.Instance.Store(results);
            AnalysisDataStore.Instance.Export(results);
        }
    }
}

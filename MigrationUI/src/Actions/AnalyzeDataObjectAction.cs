/*
 * Runs the data-object migration check with perform set to false, so the helper only logs what
 * would happen and writes nothing to the destination. The mappings it returns are discarded.
 */
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Analyze, 40, "Analyze DataObject migration.")]
    public class AnalyzeDataObjectAction : ActionBase
    {
        public override void Execute(IAnalyseHost analyseHost)
        {
            var helper = new DataObjectAnalyzeHelper(analyseHost, false, Log);
            helper.ProcessAllDataObjects();
        }
    }
}

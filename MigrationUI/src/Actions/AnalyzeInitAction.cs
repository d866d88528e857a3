/*
 * Opens the source and destination connections at the start of analysis, using the stored user
 * settings. At priority 1 it runs before analyze steps with higher priority values, which read
 * through IvSourceDb and IvDestinationViaApi.
 */
using MigrationUI.Data;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Analyze, 1, "Initialize the Analyzes.")]
    public class AnalyzeInitAction : ActionBase
    {
        public override void Execute(IAnalyseHost analyseHost)
        {
            var dataSettings = AnalysisDataStore.Instance.Load<UserSettingsData>();
            IvSourceDb.Instance.Connect(dataSettings.SourceData);
            Log.Debug("Connected to the IV3 instance...");
            IvDestinationViaApi.Instance.Connect(dataSettings.DestinationData);
            Log.Debug("Connected to the IV4 instance...");
            // The identity-provider check only logs a warning to the host, and analysis goes on
            // either way.
            if(dataSettings.DestinationData.HasIdp)
                analyseHost.Log(Level.Warning, "An IdentityProvider section was found in the ImageVault 4 configuration. Make sure the version you are migrating to is at least 4.4.2.98.");
        }
    }
}

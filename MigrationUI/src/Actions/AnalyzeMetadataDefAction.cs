/*
 * Builds the plan for metadata definitions. Each IV3 metadata definition read from the source
 * database goes through a MetaDataAnalyzer, which compares it with the definitions already in IV4.
 * The analyzer's callbacks record a Reuse or Add decision for each definition. Decisions collect
 * in a MetaDataAnalysisData created fresh on every Execute, which is stored and exported once the
 * loop ends. Reuse and create decisions go to the class log, while warnings and info messages go
 * to the analysis host.
 */
using System;
using ImageVault.Common.Data;
using log4net;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    /// <summary>
    /// Registered as an analyze step with priority 4. Vault analysis later loads the
    /// MetaDataAnalysisData stored here, so this must run before vaults are analyzed.
    /// </summary>
    [ActionDefinition(ActionTypeEnum.Analyze, 4, "Analyze Metadata migration.")]
    public class AnalyzeMetadataDefAction : ActionBase
    {
        /// <summary>
        /// The analyzer calls the callbacks with only the metadata and its result, so these fields
        /// give them the host and the current run's data.
        /// </summary>
        private IAnalyseHost _analyseHost;
        private MetaDataAnalysisData _metaDataAnalysisData;

        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            _metaDataAnalysisData = new MetaDataAnalysisData();

            var sourceMetaDataDefinitions = IvSourceDb.Instance.GetMetaDataDefinitions();
            var targetMdefs = IvDestinationViaApi.Instance.GetMetadataDefinitions();

            // The analyzer makes the decision for each definition. This class only supplies the
            // four handlers and the IV4 definitions to compare against.
            var analyzer = new MetaDataAnalyzer(analyseHost)
            {
                AddNew = AddNew,
                UseExisting = UseExisting,
                Warning = Warning,
                Info = Info,
                TargetValues = targetMdefs
            };

            foreach (var iv3Mdef in sourceMetaDataDefinitions)
            {
                analyzer.Analyze(new Iv3MetaData(iv3Mdef));
            }
            // Store runs only after every definition has been analyzed, so an exception in the
            // loop leaves nothing stored for this run.
            AnalysisDataStore.Instance.Store(_metaDataAnalysisData);
            AnalysisDataStore.Instance.Export(_metaDataAnalysisData);
        }

        private void UseExisting(Iv3MetaData iv3MetaData, MetadataDefinition metadataDefinition)
        {
            // The pair is recorded through RefreshOrAdd with the Reuse operation. AddNew uses the
            // same call with Add.
            _metaDataAnalysisData.RefreshOrAdd(iv3MetaData, MigrationOperation.Reuse, metadataDefinition);

            Log.Info("The MetadataDefinition, [IV4:" + metadataDefinition.Name + ", " + metadataDefinition.MetadataType +
                     "], will be reused for [IV3:" + iv3MetaData.Name + ", " + iv3MetaData.MetaDataType.ValueType +
                     "].");
        }

        private void AddNew(Iv3MetaData iv3MetaData, MetadataDefinition metadataDefinition)
        {
            _metaDataAnalysisData.RefreshOrAdd(iv3MetaData, MigrationOperation.Add, metadataDefinition);

            Log.Info("The MetadataDefinition, [IV4:" + metadataDefinition.Name + ", " + metadataDefinition.MetadataType +
                "], will be created, based on [IV3:" + iv3MetaData.Name + ", " + iv3MetaData.MetaDataType.ValueType + "].");
        }

        private void Warning(Iv3MetaData iv3MetaData, AnalyzerWarnings warning)
        {
            // Warning kinds other than these three produce no message.
            if (warning == AnalyzerWarnings.MddSameNameDifferentTypes)
                {
                    _analyseHost.Log(Level.Warning,
                    "Metadata definition, '" + iv3MetaData.Name + "', was found inIV4 but with different type. " +
                    "A serial number will be appended to the original name in IV4.");
                }
                else if (warning == AnalyzerWarnings.MddSourceMddIsMissing)
                {
                    _analyseHost.Log(Level.Warning,
                        "Mapping of Metadata definition," + "'" + iv3MetaData.Name + "'" + ", " + "will be ignored since Source Metadata definition, " + "'" + iv3MetaData.IptcKey.Name + "'" + ", is missing in IV4.");
                }
                else if (warning == AnalyzerWarnings.MddOtherSourceMddsExists)
                {
                    _analyseHost.Log(Level.Warning, "Mappings of Metadata definition," + "'" + iv3MetaData.Name + "'" +
                                                    ", will be joined together with already existing mappings in IV4.");
                }
                
        }

        private void Info(Iv3MetaData iv3MetaData, string s)
        {
            _analyseHost.Log(Level.Info, s);
        }
    }
}

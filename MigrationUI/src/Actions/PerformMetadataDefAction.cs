/*
 * Migrates metadata definitions to the destination. It reads the source definitions, connects to
 * the destination with the stored user settings, and passes each definition to a MetaDataAnalyzer.
 * The analyzer calls back into AddNew or UseExisting, which write the definition to the
 * destination and record the operation. It calls Warning and Info to report to the host. The
 * accumulated analysis data is stored and exported at the end.
 */
using System;
using ImageVault.Common.Data;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;
using MetaData = ImageStoreNET.Classes.Data.MetaData;
using MetaDataList = ImageStoreNET.Classes.Data.MetaDataList;

namespace MigrationUI.Actions
{
	[ActionDefinition(ActionTypeEnum.Perform, 20, "Perform Metadata migration.")]
	internal class PerformMetadataDefAction : ActionBase
	{
		private IAnalyseHost _analyseHost;
		private MetaDataAnalysisData _metadataAnalysisData;

		public override void Execute(IAnalyseHost analyseHost)
		{
			_analyseHost = analyseHost;
			// Previous results are loaded when present, so RefreshOrAdd merges this run into them
			// instead of starting over.
			_metadataAnalysisData = AnalysisDataStore.Instance.Load<MetaDataAnalysisData>() ?? new MetaDataAnalysisData();
			UserSettingsData userSettings = AnalysisDataStore.Instance.Load<UserSettingsData>();
			MetaDataList metaDataDefinitions = IvSourceDb.Instance.GetMetaDataDefinitions();
			// Connect runs before the analyzer is built because its object initializer reads the
			// destination's current definitions through the same connection.
			IvDestinationViaApi.Instance.Connect(userSettings.DestinationData);

			var analyzer = new MetaDataAnalyzer(analyseHost)
			{
				AddNew = AddNew,
				UseExisting = UseExisting,
				Warning = Warning,
				Info = Info,
				TargetValues = IvDestinationViaApi.Instance.GetMetadataDefinitions()
			};

			foreach (MetaData metaData in metaDataDefinitions)
			{
				analyzer.Analyze(new Iv3MetaData(metaData));
			}

			AnalysisDataStore.Instance.Store(_metadataAnalysisData);
			AnalysisDataStore.Instance.Export(_metadataAnalysisData);
		}

		private void Info(Iv3MetaData iv3MetaData, string infoString)
		{
			_analyseHost.Log(Level.Info, infoString);
			Log.Info(infoString);
		}

		private void UseExisting(Iv3MetaData iv3MetaData, MetadataDefinition metadataDefinition)
		{
			Log.Info("Using MetadataDefinition, [IV4:" + metadataDefinition.Name + "] for [IV3:" + iv3MetaData.Name + "].");
			// A reused definition is still written back, since the analyzer may have changed it
			// before handing it over.
			IvDestinationViaApi.Instance.CreateOrUpdateMetadaDefinition(metadataDefinition);
			_metadataAnalysisData.RefreshOrAdd(iv3MetaData, MigrationOperation.Reuse, metadataDefinition);
		}

		private void AddNew(Iv3MetaData iv3Metadata, MetadataDefinition metadataDefinition)
		{
			Log.Info(string.Format("Creating MetadataDefinition [IV4:{0}, {1}], based on [IV3:{2}, {3}]",
				metadataDefinition.Name, metadataDefinition.MetadataType, iv3Metadata.Name, iv3Metadata.MetaDataType.ValueType));
			// A failed create is logged to both the log and the host, then swallowed. The
			// definition gets no entry in the analysis data, and the loop goes on with the next
			// source definition.
			try
			{
				IvDestinationViaApi.Instance.CreateOrUpdateMetadaDefinition(metadataDefinition);
				_metadataAnalysisData.RefreshOrAdd(iv3Metadata, MigrationOperation.Add, metadataDefinition);
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("Error creating MetadataDefinition {0}, {1}", metadataDefinition.Name, metadataDefinition.MetadataType), ex);
				_analyseHost.Log(Level.Error, string.Format("MetadataDefinition ['{0}', {1}] could not be created: {2}",
					metadataDefinition.Name, metadataDefinition.MetadataType, ex.Message));
			}
		}

		/// <summary>
		/// Only these three warnings produce host messages; any other AnalyzerWarnings value is
		/// ignored.
		/// </summary>
		private void Warning(Iv3MetaData iv3MetaData, AnalyzerWarnings warning)
		{
			if (warning == AnalyzerWarnings.MddSameNameDifferentTypes)
			{
				_analyseHost.Log(Level.Warning, "Metadata definition, '" + iv3MetaData.Name + "', was found inIV4 but with different type. A serial number was appended to the original name in IV4.");
			}
			else if (warning == AnalyzerWarnings.MddSourceMddIsMissing)
			{
				_analyseHost.Log(Level.Warning, "Mapping of Metadata definition,'" + iv3MetaData.Name + "', was ignored since Source Metadata definition, '" + iv3MetaData.IptcKey.Name + "', is missing in IV4.");
			}
			else if (warning == AnalyzerWarnings.MddOtherSourceMddsExists)
			{
				_analyseHost.Log(Level.Warning, "Mappings of Metadata definition,'" + iv3MetaData.Name + "', was joined together with already existing mappings in IV4.");
			}
		}
	}
}

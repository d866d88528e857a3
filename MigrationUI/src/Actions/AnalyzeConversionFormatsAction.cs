/*
 * Plans how non-system ImageVault 3 conversion formats map onto ImageVault 4 media formats.
 * Execute loads the source formats and the destination's non-system media formats, and passes
 * those media formats to a ConversionFormatAnalyzer as candidate targets. It also wires the
 * analyzer's callbacks to the private methods here. UseExisting and AddNew record each
 * source-to-target pairing in a fresh ConversionFormatAnalysisData, while Info and Warning forward
 * messages to the host. The collected map is stored and exported after the loop.
 */
using System;
using System.Collections.Generic;
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Analyze, 16, "Analyze ConversionFormats migration.")]
    public class AnalyzeConversionFormatsAction : ActionBase
    {
        /// <summary>
        /// Both fields are assigned at the start of Execute, before the analyzer is created,
        /// because the callback methods take no host or data parameter and read them from here.
        /// </summary>
        private IAnalyseHost _analyseHost;
        private ConversionFormatAnalysisData _analysisData;

        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            _analysisData = new ConversionFormatAnalysisData();
            ConversionFormatList conversionFormatList = IvSourceDb.Instance.GetConversionFormats();
            List<MediaFormatBase> mediaFormatList = IvDestinationViaApi.Instance.GetMediaFormats().FindAll(@base => @base.SystemFormat==false);

            ConversionFormatAnalyzer conversionFormatAnalyzer = new ConversionFormatAnalyzer(analyseHost)
            {
                TargetValues = mediaFormatList,
                AddNew = AddNew,
                UseExisting = UseExisting,
                Info = Info,
                Warning = Warning
            };
            foreach(ConversionFormat format in conversionFormatList)
            {
                // System conversion formats are skipped here, just as system media formats were
                // removed from the targets above.
                if (format.SystemFormat)
                    continue;
                conversionFormatAnalyzer.Analyze(format);
            }
            // Storing and exporting happen only after the loop, so the saved data holds the
            // pairings from every analyzed format.
            AnalysisDataStore.Instance.Store(_analysisData);
            AnalysisDataStore.Instance.Export(_analysisData);
        }

        private void Warning(ConversionFormat conversionFormat, AnalyzerWarnings analyzerWarnings)
        {
            // Only these two warning kinds produce a message; any other value is ignored.
            if (analyzerWarnings == AnalyzerWarnings.MfSameNameExists)
            {
                _analyseHost.Log(Level.Warning, "Mediaformat, '" + conversionFormat.Name + "', was found in"
                        + "IV4 but with different settings. A serial number will be appended to the original "
                        + "name in IV4.");
            }
            else if (analyzerWarnings == AnalyzerWarnings.MfEpsNotSupported)
            {
                _analyseHost.Log(Level.Warning, "EPS formats is not supported in IV4 - ConversionFormat, '" 
                        + conversionFormat.Name + "', will not be transferred.");
            }
        }

        void UseExisting (ConversionFormat conversionFormat, MediaFormatBase mediaFormatBase)
        {
            // Unlike Info and Warning, reuse and creation notices go to Log rather than to the
            // analyse host.
            Log.Info("The MediaFormat, [IV4:" + mediaFormatBase.Name +", "+ mediaFormatBase.MediaFormatOutputType +"], will be reused for [IV3:"
                + conversionFormat.Name+", "+conversionFormat.ConversionFormatType+"].");
            _analysisData.MediaFormatMap.Add(conversionFormat,mediaFormatBase);
        }

        void Info (ConversionFormat conversionFormat, String s)
        {
            _analyseHost.Log(Level.Info, s);
        }
        void AddNew (ConversionFormat conversionFormat, MediaFormatBase mediaFormatBase)
        {
            Log.Info("The MediaFormat, [IV4:" + mediaFormatBase.Name + ", " + mediaFormatBase.MediaFormatOutputType + "], will be created, based on [IV3:"
                + conversionFormat.Name + ", " + conversionFormat.ConversionFormatType +"].");
            _analysisData.MediaFormatMap.Add(conversionFormat, mediaFormatBase);
        }

    }
}

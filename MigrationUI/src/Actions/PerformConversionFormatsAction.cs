/*
 * Carries IV3 conversion formats over to IV4 media formats in the perform phase. Non-system source
 * formats go through a ConversionFormatAnalyzer, which compares them with the IV4 formats
 * explicitly flagged as non-system. Its callbacks either create the format through the destination
 * API or reuse an existing one. Each pairing is recorded in a ConversionFormatAnalysisData, which
 * is stored and exported after the loop, so an exception during the loop leaves nothing stored for
 * the run.
 */
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;
using log4net;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Perform, 16, "Perform ConversionFormat migration.")]
    public class PerformConversionFormatsAction : ActionBase
    {
        private IAnalyseHost _analyseHost;
        private ConversionFormatAnalysisData _analysisData;
        
        public override void Execute(IAnalyseHost analyseHost)
        {
            _analyseHost = analyseHost;
            _analysisData = new ConversionFormatAnalysisData();

            var src = IvSourceDb.Instance.GetConversionFormats();
            // A null SystemFormat is excluded too, so only formats flagged false are candidates
            // for reuse.
            var target = IvDestinationViaApi.Instance.GetMediaFormats().FindAll(@base => @base.SystemFormat != null && @base.SystemFormat == false);

            var analyzer = new ConversionFormatAnalyzer(analyseHost) {TargetValues = target, AddNew = AddNew, UseExisting = UseExisting, Info = Info, Warning = Warning};

            foreach (ConversionFormat conversionFormat in src)
            {
                // Source system formats are skipped, just as system formats are left out of the
                // targets.
                if (conversionFormat.SystemFormat == true)
                    continue;
                analyzer.Analyze(conversionFormat);
            }
            AnalysisDataStore.Instance.Store(_analysisData);
            AnalysisDataStore.Instance.Export(_analysisData);
        }

        private void Warning(ConversionFormat conversionFormat, AnalyzerWarnings analyzerWarnings)
        {
            // Only these two warnings produce messages, and any other kind is dropped.
            if(analyzerWarnings == AnalyzerWarnings.MfSameNameExists)
            {
                _analyseHost.Log(Level.Warning,
                    "Mediaformat, '" + conversionFormat.Name + "', was found inIV4 but with different settings. " +
                    "A serial number will be appended to the original name in IV4.");
            }
            else if (analyzerWarnings == AnalyzerWarnings.MfEpsNotSupported)
            {
                _analyseHost.Log(Level.Warning, "EPS formats is not supported in IV4 - ConversionFormat, '" + conversionFormat.Name + "', is not transferred.");

            }
        }

        private void UseExisting(ConversionFormat conversionFormat, MediaFormatBase mediaFormatBase)
        {
            Log.Info("The MediaFormat, [IV4:" + mediaFormatBase.Name + ", " + mediaFormatBase.MediaFormatOutputType + "], was reused for [IV3:" + conversionFormat.Name + ", " + conversionFormat.ConversionFormatType + "].");

            // Dictionary.Add throws if the same conversion format is mapped twice in one run.
            _analysisData.MediaFormatMap.Add(conversionFormat, mediaFormatBase);
        }

        private void Info(ConversionFormat conversionFormat, string s)
        {
            _analyseHost.Log(Level.Info, s);
        }

        private void AddNew(ConversionFormat conversionFormat, MediaFormatBase mediaFormatBase)
        {
            // The format is created here, so the map holds the object the API returns rather than
            // the analyzer's proposal.
            mediaFormatBase = IvDestinationViaApi.Instance.AddMediaFormat(mediaFormatBase);

            Log.Info("The MediaFormat, [IV4:" + mediaFormatBase.Name + ", " + mediaFormatBase.MediaFormatOutputType + "], was created, based on [IV3:" + conversionFormat.Name + ", " + conversionFormat.ConversionFormatType + "].");

            _analysisData.MediaFormatMap.Add(conversionFormat, mediaFormatBase);
        }
    }
}

/*
 * Holds the IV3-to-IV4 format pairs that the conversion-format step records, keyed by source
 * format. The map starts empty.
 */
using System.Collections.Generic;
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;

namespace MigrationUI.Data
{
    public class ConversionFormatAnalysisData : AnalysisData
    {
        public Dictionary<ConversionFormat, MediaFormatBase> MediaFormatMap;

        public ConversionFormatAnalysisData()
        {
            MediaFormatMap = new Dictionary<ConversionFormat, MediaFormatBase>();
        }
    }
}

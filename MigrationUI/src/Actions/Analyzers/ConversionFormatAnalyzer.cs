using System;
using System.Collections.Generic;
using System.Linq;
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;

namespace MigrationUI.Actions.Analyzers
{
    /// <summary>
    /// Reuses a media format with the same name and settings. A format whose name is taken by
    /// one with other settings becomes a new format named with the first free serial number, e.g.
    /// "Web1". EPS formats are not supported and get no mapping.
    /// </summary>
    public class ConversionFormatAnalyzer : AnalyzerBase<ConversionFormat, MediaFormatBase>
    {
        public ConversionFormatAnalyzer(IAnalyseHost analyseHost) : base(analyseHost)
        {
        }

        public override void Analyze(ConversionFormat format)
        {
            MediaFormatOutputTypes outputType;
            if (format.ConversionFormatType == ConversionFormatTypes.Eps ||
                !Enum.TryParse(format.ConversionFormatType.ToString(), out outputType))
            {
                OnWarning(format, AnalyzerWarnings.MfEpsNotSupported);
                return;
            }

            List<MediaFormatBase> sameName = TargetValues.Where(f => NameEquals(f, format.Name)).ToList();
            MediaFormatBase existing = sameName.FirstOrDefault(f => f.MediaFormatOutputType == outputType &&
                                                                   f.Width == format.Width && f.Height == format.Height);
            if (existing != null)
            {
                OnUseExisting(format, existing);
                return;
            }

            string name = format.Name;
            if (sameName.Count > 0)
            {
                OnWarning(format, AnalyzerWarnings.MfSameNameExists);
                int i = 1;
                do
                {
                    name = format.Name + i++;
                } while (TargetValues.Any(f => NameEquals(f, name)));
            }

            OnAddNew(format, new MediaFormatBase
                {
                    Name = name,
                    SystemFormat = false,
                    MediaFormatOutputType = outputType,
                    Width = format.Width,
                    Height = format.Height
                });
        }

        private static bool NameEquals(MediaFormatBase format, string name)
        {
            return string.Equals(format.Name, name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}

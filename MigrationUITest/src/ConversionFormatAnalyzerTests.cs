/*
 * Tests ConversionFormatAnalyzer on its own. The candidate IV4 formats come from TargetValues, and
 * the analyzer's three outcomes are captured through the UseExisting, AddNew and Warning callbacks
 * into local collections, so each source format's path can be checked.
 */
using System.Collections.Generic;
using ImageStoreNET.Classes.Data;
using ImageVault.Common.Data;
using MigrationUI.Actions.Analyzers;
using NUnit.Framework;

namespace MigrationUI.Test
{
    [TestFixture]
    public class ConversionFormatAnalyzerTests
    {
        /// <summary>
        /// Same name and settings is reused; same name with other settings gets the first free
        /// serial number ("Web1" is taken); a new name is created as it is; EPS is left out.
        /// </summary>
        [Test]
        public void FormatsAreReusedRenamedCreatedOrLeftOut()
        {
            // The lowercase "web1" still counts as taken, which is why the renamed Web must come
            // out as "Web2".
            var targets = new List<MediaFormatBase>
                {
                    new MediaFormatBase { Id = 2, Name = "Thumbnail", MediaFormatOutputType = MediaFormatOutputTypes.Jpeg, Width = 100, Height = 100 },
                    new MediaFormatBase { Id = 3, Name = "Web", MediaFormatOutputType = MediaFormatOutputTypes.Jpeg, Width = 800, Height = 600 },
                    new MediaFormatBase { Id = 4, Name = "web1", MediaFormatOutputType = MediaFormatOutputTypes.Png, Width = 10, Height = 10 }
                };
            // Keying by source name makes Add throw if the analyzer reports one format twice
            // through the same callback.
            var reused = new Dictionary<string, MediaFormatBase>();
            var added = new Dictionary<string, MediaFormatBase>();
            var warnings = new List<string>();
            var analyzer = new ConversionFormatAnalyzer(new DummyAnalyzeHost())
                {
                    TargetValues = targets,
                    UseExisting = (format, mediaFormat) => reused.Add(format.Name, mediaFormat),
                    AddNew = (format, mediaFormat) => added.Add(format.Name, mediaFormat),
                    Warning = (format, warning) => warnings.Add(format.Name + ": " + warning)
                };

            analyzer.Analyze(new ConversionFormat { Name = "Thumbnail", ConversionFormatType = ConversionFormatTypes.Jpeg, Width = 100, Height = 100 });
            // Same name as target Id 3 but 640x480 instead of 800x600, so it is not reused.
            analyzer.Analyze(new ConversionFormat { Name = "Web", ConversionFormatType = ConversionFormatTypes.Jpeg, Width = 640, Height = 480 });
            analyzer.Analyze(new ConversionFormat { Name = "Print", ConversionFormatType = ConversionFormatTypes.Tiff, Width = 2000, Height = 2000 });
            // No size is given. The EPS type alone sends it to Warning with no AddNew call, which
            // the count of 2 checks.
            analyzer.Analyze(new ConversionFormat { Name = "Press EPS", ConversionFormatType = ConversionFormatTypes.Eps });

            // AreSame shows the existing target object itself is handed on, not a copy.
            Assert.AreSame(targets[0], reused["Thumbnail"]);
            Assert.AreEqual("Web2", added["Web"].Name);
            Assert.AreEqual(MediaFormatOutputTypes.Tiff, added["Print"].MediaFormatOutputType);
            Assert.AreEqual("Print", added["Print"].Name);
            Assert.AreEqual(2, added.Count);
            CollectionAssert.AreEqual(new[] { "Web: MfSameNameExists", "Press EPS: MfEpsNotSupported" }, warnings);
        }
    }
}

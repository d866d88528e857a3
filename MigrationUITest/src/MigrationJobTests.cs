/*
 * Both ordered tests share AnalysisDataStore's state and the _lines log. Perform reads what the
 * Analyze test left behind, so it relies on Order(1) running first. Log lines are kept as "Level:
 * message", so the assertions match on prefixes such as "Error" or "Info: ...".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImageVault.Client;
using ImageVault.Common.Data;
using MigrationUI.Actions;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using NUnit.Framework;

namespace MigrationUI.Test
{
    /// <summary>
    /// Analyze, then Perform, as the window runs them: every action of the type in QueryActions
    /// order, on a scratch copy of the samples in stubs/sample.
    /// </summary>
    [TestFixture]
    public class MigrationJobTests
    {
        /// <summary>
        /// Shared by every Run in the fixture. The Perform test clears it so its checks see only
        /// Perform's lines.
        /// </summary>
        private readonly List<string> _lines = new List<string>();
        private string _iv4Config;

        [OneTimeSetUp]
        public void CopySamples()
        {
            string root = TestContext.CurrentContext.TestDirectory;
            // Walks up from the test output folder until an ancestor contains stubs/sample.
            while (!Directory.Exists(Path.Combine(root, "stubs", "sample")))
                root = Path.GetDirectoryName(root);
            string source = Path.Combine(root, "stubs", "sample");
            // A new GUID-named folder per fixture keeps Perform's writes away from the checked-in
            // samples and from earlier runs' copies.
            string sample = Path.Combine(Path.GetTempPath(), "migration-job-" + System.Guid.NewGuid().ToString("N"));
            foreach (string folder in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(folder.Replace(source, sample));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(source, sample));

            _iv4Config = Path.Combine(sample, "iv4", "web.config");
            AnalysisDataStore.Instance.SetExportPath(sample);
            // These are the same settings the window stores after its check passes, so the actions
            // behave as if the user had picked these two files.
            AnalysisDataStore.Instance.Store(new UserSettingsData
                {
                    SourceData = new ConfigurationHelper { Path = Path.Combine(sample, "iv3", "web.config") },
                    DestinationData = new ConfigurationHelper { Path = _iv4Config }
                });
        }

        private void Run(ActionTypeEnum actionType)
        {
            var host = new LineHost(_lines);
            // There is no try/catch, so the first action that throws fails the test. The window
            // instead logs the error and stops.
            foreach (ActionBase action in ActionUtility.QueryActions(actionType))
                action.Execute(host);
        }

        [Test, Order(1)]
        public void AnalyzePlansTheMigrationAndReportsTheSampleProblems()
        {
            Run(ActionTypeEnum.Analyze);

            var categories = AnalysisDataStore.Instance.Load<CategoryAnalysisData>();
            // Reuse for Nature and Add for People show one category found in IV4 and one not.
            // Album 5 maps to the category Beach.
            Assert.AreEqual(MigrationOperation.Reuse, categories.Operation.Single(o => o.Key.Name == "Nature").Value);
            Assert.AreEqual(MigrationOperation.Add, categories.Operation.Single(o => o.Key.Name == "People").Value);
            Assert.AreEqual("Beach", categories.FindCategoryBySourceAlbumId(5).Name);

            List<MetaDataMigration> metadata = AnalysisDataStore.Instance.Load<MetaDataAnalysisData>().ActionList;
            Assert.AreEqual(MigrationOperation.Reuse, metadata.Single(m => m.Iv3MetaData.Name == "Title").Operation);
            // Photographed is mapped to a new definition named with suffix 1. Description's target
            // lists Caption as its single source definition.
            Assert.AreEqual("Photographed1", metadata.Single(m => m.Iv3MetaData.Name == "Photographed").Iv4MetaDataDefinition.Name);
            Assert.AreEqual("Caption", metadata.Single(m => m.Iv3MetaData.Name == "Description").Iv4MetaDataDefinition
                .SourceMetadataDefinitions.Single().MetadataDefinition.Name);

            var formats = AnalysisDataStore.Instance.Load<ConversionFormatAnalysisData>().MediaFormatMap;
            // Here Web becomes Web1, unlike the unit test where web1 was already taken. Thumbnail
            // keeps the existing id 2 because it is reused.
            CollectionAssert.AreEquivalent(new[] { "Thumbnail", "Web1", "Print" }, formats.Values.Select(f => f.Name));
            Assert.AreEqual(2, formats.Values.Single(f => f.Name == "Thumbnail").Id);

            // Exactly two vault-creation Info lines, matching the Summer and Staff vaults that the
            // Perform test reads back.
            Assert.AreEqual(2, _lines.Count(l => l.StartsWith("Info: ImageVault 4 Vault") && l.EndsWith("will be created.")));
            Assert.That(_lines, Has.Some.StartsWith("Warning: EPS formats"));
            Assert.That(_lines, Has.Some.Contains("'IptcKeywords', is missing in IV4."));
            Assert.That(_lines, Has.Some.Contains("Cannot migrate dataobject with id 4. File"));
            // The mandatory-metadata problem in Beach is the only Error line. Every other finding
            // is logged at a lower level, and the actions still complete without throwing.
            CollectionAssert.AreEqual(new[] { "Error: ImageVault 3 album \"Beach\" contains images that do not have mandatory metadata set." },
                _lines.Where(l => l.StartsWith("Error")));
        }

        [Test, Order(2)]
        public void PerformCreatesTheDestinationContent()
        {
            _lines.Clear();
            Run(ActionTypeEnum.Perform);
            Assert.That(_lines, Has.None.StartsWith("Error"));

            // A separate client reads the destination back, so the checks see what Perform stored
            // rather than the analysis objects.
            var store = new StoreClient(new ConfigurationHelper { Path = _iv4Config }.Iv4ClientConfigSection);
            List<Vault> vaults = store.GetAll<Vault>();
            CollectionAssert.AreEquivalent(new[] { "Summer", "Staff" }, vaults.Select(v => v.Name));
            Vault summer = vaults.Single(v => v.Name == "Summer");
            // The user editor's rights arrive combined as flags on a single access entry.
            Assert.AreEqual(VaultRoles.FullControl | VaultRoles.Read, summer.AccessList.Single(a => a.Identity == "editor").Role);
            Assert.IsTrue(summer.MetadataDefinitions.Single(d => d.MetadataDefinition.Name == "Title").IsMandatory);
            CollectionAssert.IsSubsetOf(new[] { "Nature", "People", "Archive", "Summer", "Winter", "Staff", "Beach" }, store.GetAll<Category>().Select(c => c.Name));
            CollectionAssert.IsSubsetOf(new[] { "Web1", "Print" }, store.GetAll<MediaFormatBase>().Select(f => f.Name));
            CollectionAssert.IsSubsetOf(new[] { "Photographed1", "Rating", "Keywords", DataObjectAnalyzeHelper.MetadataIV3DataObjectId },
                store.GetAll<MetadataDefinition>().Select(d => d.Name));

            List<MediaItem> items = store.GetAll<MediaItem>();
            // Three items are expected. The message at 496 shows dataobject 4 could not be
            // migrated because of its file.
            Assert.AreEqual(3, items.Count, "one media item per image with a file");
            MediaItem beachDay = items.Single(i => i.Name == "Beach day.jpg");
            CollectionAssert.IsSubsetOf(new[] { "Summer", "Archive", "Nature" }, beachDay.Categories.Select(c => c.Name));
            Assert.That(beachDay.Metadata.Select(m => m.Value), Has.Member("Solnedgång").And.Member(1).And.Member("editor"));
            // The translated value carries a language id greater than 1.
            Assert.IsTrue(beachDay.Metadata.Single(m => "Solnedgång".Equals(m.Value)).LanguageId > 1);
            // One mapping per created media item, matching the count of 3 above.
            Assert.AreEqual(3, AnalysisDataStore.Instance.Import<DataObjectMigrationData>().Mappings.Count);
        }

        [Test]
        public void ConfigurationHelperReadsOnlyTheChosenFile()
        {
            // Writes a variant of the IV4 config with an EPiServerDB connection string and an
            // identityProvider element added. The test then checks that ConfigurationHelper reads
            // both from this file.
            string destination = Path.Combine(Path.GetDirectoryName(_iv4Config), "idp.config");
            File.WriteAllText(destination, File.ReadAllText(_iv4Config)
                .Replace("</configSections>", "</configSections><connectionStrings><add name=\"EPiServerDB\" connectionString=\"Data Source=cms\" /></connectionStrings>")
                .Replace("</authentication>", "<identityProvider address=\"https://idp.example.com\" /></authentication>"));
            var helper = new ConfigurationHelper { Path = destination };
            Assert.AreEqual("Data Source=cms", helper.EPiConnectionString, "the file's own, not one from the machine's config");
            Assert.IsTrue(helper.HasIdp);

            // Reassigning Path switches the helper to the IV3 file. The empty string and false
            // show that no values carry over from the previous file.
            helper.Path = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(_iv4Config)), "iv3", "web.config");
            Assert.AreEqual("", helper.EPiConnectionString, "a source-only file has no destination values");
            Assert.IsFalse(helper.HasIdp);
        }

        /// <summary>
        /// Records each Log call as "Level: message" in the shared list; Status calls are dropped.
        /// </summary>
        private class LineHost : IAnalyseHost
        {
            private readonly List<string> _lines;

            public LineHost(List<string> lines)
            {
                _lines = lines;
            }

            public void Log(Level level, string message)
            {
                _lines.Add(level + ": " + message);
            }

            public void Status(string message)
            {
            }
        }
    }
}

/*
 * Tests the shared AnalysisDataStore instance, which writes analysis data out and reads it back by
 * type. The round-trip test builds a category with a nested child that carries its own destination
 * category. It uses that category as the key in both the CategoryMap and Operation dictionaries.
 * After Import it checks that the mapped value, the operation and the nested child's destination
 * Id all survive. The last test expects Load of AlbumAnalysisData to return null.
 */
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using NUnit.Framework;

namespace MigrationUI.Test
{
    [TestFixture] 
    public class AnalysisDataStoreTests
    {
        [TestCase]
        public void ExportTest()
        {
            var analysisData = new AlbumAnalysisData();
            // Three album mappings with different numbers of category ids each (three, two and
            // one), so lists of several lengths are written out.
            analysisData.Mappings = new[]
                                              {
                                                  new AlbumMapping
                                                      {
                                                          AlbumId = 22,
                                                          CategoryIds = new[] {3, 5, 77},
                                                          VaultId = 21
                                                      },
                                                  new AlbumMapping
                                                      {
                                                          AlbumId = 28,
                                                          CategoryIds = new[] {3, 9},
                                                          VaultId = 3
                                                      },
                                                  new AlbumMapping
                                                      {
                                                          AlbumId = 213,
                                                          CategoryIds = new[] {13},
                                                          VaultId = 156
                                                      }
                                              };

            // Export is called without a type argument, while Import and Load below name the type
            // to read back.
            AnalysisDataStore.Instance.Export(analysisData);
        }

        [TestCase]
        public void ImportTest()
        {
            AlbumAnalysisData analysisData = AnalysisDataStore.Instance.Import<AlbumAnalysisData>();
        }

        [TestCase]
        public void ExportThenImportKeepsDictionariesAndNestedCategories()
        {
            // Summer has Id 1 and comes from album 2. Its child Beach comes from album 5 and
            // already has destination category 8, so the nested Iv4Cat must survive the round
            // trip.
            var summer = new Iv3Category { Id = 1, Name = "Summer", SourceAlbumId = 2 };
            summer.Categories.Add(new Iv3Category { Name = "Beach", SourceAlbumId = 5, Iv4Cat = new Category { Id = 8, Name = "Beach" } });
            var analysisData = new CategoryAnalysisData();
            // The same summer object is the key in both dictionaries, so each imported dictionary
            // should hold exactly one entry, which Single checks.
            analysisData.CategoryMap.Add(summer, new Category { Id = 7, Name = "Summer" });
            analysisData.Operation.Add(summer, MigrationOperation.Add);
            AnalysisDataStore.Instance.Export(analysisData);

            var imported = AnalysisDataStore.Instance.Import<CategoryAnalysisData>();
            Assert.AreEqual(7, imported.CategoryMap.Values.Single().Id);
            Assert.AreEqual(MigrationOperation.Add, imported.Operation.Values.Single());
            // Reaches Beach through the imported key's Categories to confirm that nested objects
            // and their Iv4Cat come back with their values.
            Assert.AreEqual(8, imported.CategoryMap.Keys.Single().Categories.Single().Iv4Cat.Id);
        }

        [TestCase]
        public void LoadOfATypeNeverStoredGivesNull()
        {
            Assert.IsNull(AnalysisDataStore.Instance.Load<AlbumAnalysisData>());
        }
    }
}

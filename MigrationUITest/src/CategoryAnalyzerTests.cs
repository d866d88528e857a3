using System;
using System.Collections.Generic;
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Actions;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using NUnit.Framework;

namespace MigrationUI.Test
{
    /// <summary>
    /// Each callback throws its own exception type, so the type that escapes Analyze tells which
    /// decision was taken.
    /// </summary>
    [TestFixture] 
    public class CategoryAnalyzerTests
    {
        private CategoryAnalyzer _catAnalyzer;

        /// <summary>
        /// A fresh analyzer is built before each test, so no state carries over between cases.
        /// </summary>
        [SetUp]
        public void SetupTest()
        {
            _catAnalyzer = new CategoryAnalyzer(new DummyAnalyzeHost())
                               {
                                   AddNew = (category, iv3Category) => _addNewHandler(),
                                   UseExisting = (category, iv3Category) => _useExistingHandler(),
                                   RefreshTargetValues = _refreshCategories
                               };
        }

        private void _addNewHandler()
        {
            throw new AddNewException();
        }

        private void _useExistingHandler()
        {
            throw new UseExistingException();
        }

        /// <summary>
        /// The targets are always just KategoriNamn1 and KategoriNamn2, and every case below is
        /// matched against these two.
        /// </summary>
        private void _refreshCategories(out List<Category> list)
        {
            var catArray = new []{
                                         new Category{Name = "KategoriNamn1"},
                                         new Category{Name = "KategoriNamn2"}
                                     };

            list = catArray.ToList();
        }

        /// <summary>
        /// Test cases shall lead to the creation of a kategory with a unique name.
        /// </summary>
        /// <param name="categoryName"></param>
        [TestCase("Sven"), TestCase("kategoriNamn3"), TestCase("kategoriNamn23")]
        public void UniqueNameShallBeCreated(string categoryName)
        {
            var category = new Iv3Category
                               {
                                   Name = categoryName
                               };

            // "Sven" matches nothing, and "kategoriNamn3" and "kategoriNamn23" only share a prefix
            // with the targets, so a new category is expected.
            try
            {
                _catAnalyzer.Analyze(category);
            }
            catch (AddNewException)
            {
            }
        }

        /// <summary>
        /// Test cases shall lead to the reuse of a existing kategory. Matching names with the same case.
        /// </summary>
        /// <param name="categoryName"></param>
        [TestCase("KategoriNamn2"),TestCase("KategoriNamn1")]
        public void SameNameShallBeReused(string categoryName)
        {
            var category = new Iv3Category
            {
                Name = categoryName
            };

            // Only UseExistingException is caught, so an AddNewException escapes and fails the
            // test.
            try
            {
                _catAnalyzer.Analyze(category);
            }
            catch (UseExistingException)
            {
            }
        }

        /// <summary>
        /// Test cases shall lead to the reuse of a existing kategory. Matching names with different case.
        /// </summary>
        /// <param name="categoryName"></param>
        [TestCase("KATEGORINAMN2"), TestCase("kaTegOrinamN1")]
        public void IgnoreCaseSameNameShallBeReused(string categoryName)
        {
            var category = new Iv3Category
            {
                Name = categoryName
            };

            try
            {
                // These names differ from a target only in case, for example "KATEGORINAMN2"
                // against KategoriNamn2, so reuse is expected.
                _catAnalyzer.Analyze(category);
            }
            catch (UseExistingException)
            {
            }
        }

        /// <summary>
        /// Test cases shall lead to the creation of a kategory with a unique name. 
        /// Partial matching names , default to adding a new category.
        ///</summary>
        /// <param name="categoryName"></param>
        [TestCase("KategoriNamn11"), TestCase("KalleKulaKategoriNamn2")]
        public void PartiallySameNameShallBeCreated(string categoryName)
        {
            var category = new Iv3Category
            {
                Name = categoryName
            };

            try
            {
                // "KategoriNamn11" starts with KategoriNamn1 and "KalleKulaKategoriNamn2" ends
                // with KategoriNamn2, yet neither counts as a match.
                _catAnalyzer.Analyze(category);
            }
            catch (AddNewException)
            {
            }
        }
    }

    [TestFixture]
    public class Album2CategoryAnalyzerTests
    {
        /// <summary>
        /// The album tree becomes one top-level category with the other albums nested; the nested
        /// categories get their destination category, and the lookups of CategoryAnalysisData
        /// find a nested album's category and the destination categories of it and its parents.
        /// </summary>
        [Test]
        public void AlbumTreeBecomesNestedCategoriesThatTheAnalysisFinds()
        {
            var generated = new List<Iv3Category>();
            var albums = new List<Iv3Album> { new Iv3Album("Archive", 1, -1), new Iv3Album("Summer", 2, 1), new Iv3Album("Beach", 5, 2), new Iv3Album("Winter", 3, 1) };
            new Album2CategoryAnalyzer(new DummyAnalyzeHost()) { AddNew = (list, category) => generated.Add(category) }.Analyze(albums);

            var archive = generated.Single();
            CollectionAssert.AreEqual(new[] { "Summer", "Winter" }, archive.Categories.Select(c => c.Name));
            var beach = archive.Categories[0].Categories.Single();
            Assert.AreEqual(5, beach.SourceAlbumId);

            var analysisData = new CategoryAnalysisData();
            var existing = new Category { Id = 7, Name = "SUMMER" };
            new CategoryAnalyzer(new DummyAnalyzeHost())
                {
                    TargetValues = new List<Category> { existing },
                    AddNew = (iv3Category, category) => analysisData.CategoryMap.Add(iv3Category, category)
                }.Analyze(archive);

            Assert.AreSame(existing, archive.Categories[0].Iv4Cat);
            Assert.AreSame(beach, analysisData.FindCategoryBySourceAlbumId(5));
            CollectionAssert.AreEqual(new[] { "Beach", "SUMMER", "Archive" }, analysisData.GetIv4Categories(beach).Select(c => c.Name));
        }
    }

    /// <summary>
    /// These are marker exceptions with no data; only their type is checked.
    /// </summary>
    internal class AddNewException : Exception
    {
    }

    internal class UseExistingException : Exception
    {
    }
}

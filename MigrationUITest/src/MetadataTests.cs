/*
 * Tests how MetaDataAnalyzer decides, for an IV3 metadata field, between reusing a matching IV4
 * MetadataDefinition from TargetValues and planning a new one. Each test assigns callbacks
 * (AddNew, UseExisting, Warning, Info) that count calls, capture values or throw, so the
 * assertions can see which path was taken. Fixture setup builds six IV3 metadata types and a
 * TestData dictionary of two source/target pairs, and tests pick a pair by its position. The tests
 * expect a name and type match to reuse the existing definition, a description difference to add
 * an Info message, and a name match with a type mismatch to add a suffixed definition with a
 * Warning. A last test checks that MetaDataAnalysisData.RefreshOrAdd keeps one entry per source
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImageStoreNET.Classes;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Constants;
using MigrationUI;
using MigrationUI.Actions.Analyzers;
using NUnit.Framework;
using ImageVault.Common.Data;
using MigrationUI.Data.Iv3;
using iv3MDT = ImageStoreNET.Classes.Data.MetaDataType;
using ivcMDT = ImageVault.Common.Data.MetadataTypes;
	
namespace MigrationUI.Test
{
    [TestFixture] 
    public class MetadataTests
    {
        #region Constants
        /// <summary>
        /// Positions in _iv3MdTypes, matching the order of the Add calls in SetupFixture, so
        /// _iv3MdTypes[TypeText] is the Text-valued type.
        /// </summary>
        const int TypeText = 0;
        const int TypeDate = 1;
        const int TypeCreatedDate = 2;
        const int TypeArchivedBefore = 3;
        const int TypeArchivedAfter = 4;
        const int TypeLongText = 5; 
        #endregion

        /// <summary>
        /// Static so that getArgsById can read it. SetupFixture fills it once for the whole
        /// fixture, before any test runs.
        /// </summary>
        public static Dictionary<Iv3MetaData, MetadataDefinition> TestData;
        private List<ImageStoreNET.Classes.Data.MetaDataType> _iv3MdTypes;

        [TestFixtureSetUp]
        public void SetupFixture()
        {
            TestData = new Dictionary<Iv3MetaData, MetadataDefinition>();

            #region TypeIntData

            _iv3MdTypes = new List<MetaDataType>();
            _iv3MdTypes.Add(new iv3MDT(1, "/ImageStoreEPi/MetaDataAdmin/TypeText", 0, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.Text, false));
            _iv3MdTypes.Add(new iv3MDT(2, "/ImageStoreEPi/MetaDataAdmin/TypeDate", 0, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.DateTime, false));
            _iv3MdTypes.Add(new iv3MDT(3, "/ImageStoreEPi/MetaDataAdmin/TypeCreatedDate", 1, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.DateTime, true));
            _iv3MdTypes.Add(new iv3MDT(4, "/ImageStoreEPi/MetaDataAdmin/TypeArchivedBefore", 1, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.DateTime, false));
            _iv3MdTypes.Add(new iv3MDT(5, "/ImageStoreEPi/MetaDataAdmin/TypeArchivedAfter", 1, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.DateTime, false));
            _iv3MdTypes.Add(new iv3MDT(6, "/ImageStoreEPi/MetaDataAdmin/TypeLongText", 0, MustBeEnteredRules.CreateNewWithData, MetaDataTypeValueTypes.Text, false));

            // In entry 0 the names differ only in case, the types are both String (Text in IV3), and the
            // descriptions differ, so tests using index 0 expect the existing definition to be
            // reused.
            TestData.Add(new Iv3MetaData { Name = "testar", Description = "iv3description", MetaDataType = _iv3MdTypes[TypeText]},
                         new MetadataDefinition { Name = "TestAr", Description = "iv4description", MetadataType = ivcMDT.String, MetadataDefinitionType = MetadataDefinitionTypes.SourceValue});
            // Same source as entry 0, but the target is LongText, so the types no longer match and
            // tests using index 1 expect AddNew together with Warning.
            TestData.Add(new Iv3MetaData { Name = "testar", Description = "iv3description", MetaDataType = _iv3MdTypes[TypeText]},
                     new MetadataDefinition { Name = "TestAr", Description = "iv4description", MetadataType = ivcMDT.LongText, MetadataDefinitionType = MetadataDefinitionTypes.SourceValue});
            
            #endregion
        }
        /// <summary>
        /// Looks up a pair by the key's MetaDataId. Single throws when no key, or more than one
        /// key, has that id.
        /// </summary>
        public static KeyValuePair<Iv3MetaData, MetadataDefinition> getArgsById(int id)
        {
            return TestData.Single(pair => pair.Key.MetaDataId == id);
        }


        #region Data Structure tests
        [TestCase(0)]
        public void DontAddNewIfDefinitionNameAndTypeMatch(int id)
        {
            // The id argument is a position in the key enumeration, not a MetaDataId.
            var iMD = TestData.Keys.ElementAt(id);
            MetadataDefinition iIV4 = TestData[iMD];
            // AddNew throws, so the test fails only if the analyzer plans a new definition. No
            // other assertion is made.
            var analyzer = new MetaDataAnalyzer(new DummyAnalyzeHost())
                               {
                                   TargetValues = new List<MetadataDefinition>() {iIV4},
                                   AddNew = (@from, to) => { throw new System.Exception(); } //The test fails if this statement is triggered
                               };
            analyzer.Analyze(iMD);
        }

        [TestCase(0)]
        public void UseExistingIfDefinitionNameAndTypeMatch(int id)
        {
            var iMD = TestData.Keys.ElementAt(id);
            MetadataDefinition iIV4 = TestData[iMD];
            var analyzer = new MetaDataAnalyzer(new DummyAnalyzeHost())
                               {
                                   TargetValues = new List<MetadataDefinition>() { iIV4 },
                                   UseExisting = (@from, to) => { throw new System.Exception(); } //The test is successfull if this statement is triggered
                               };
            // UseExisting throws a plain Exception, which the bare catch accepts as success. If
            // Analyze returns normally, Assert.Fail raises AssertionException, which is rethrown
            // so the test fails.
            try
            {
                analyzer.Analyze(iMD);
                Assert.Fail(); // The test failed since it should throw an exception
            }
            catch (AssertionException)
            {
                throw;
            }
            catch
            {
                //This is the Success-state. The @test Should throw an exception See UseExisting
            }
        }


        [TestCase(1)]
        public void AddNewAndWarnIfNamesMatchesButNotTypes(int id)
        {
            var iMD = TestData.Keys.ElementAt(id);
            var iIV4 = TestData[iMD];
            var nCalled = 0;
            MetadataDefinition newMdd = null;

            // AddNew and Warning increment one shared counter, so the assertion below checks the
            // total number of calls across both callbacks.
            var analyzer =
                new MetaDataAnalyzer(new DummyAnalyzeHost())
                    {
                        TargetValues = new List<MetadataDefinition>() {iIV4},
                        AddNew = (from, to) => { nCalled++; newMdd = to; },
                        Warning = (@from, to) => { nCalled++; }
                    };
            analyzer.Analyze(iMD);
            Assert.AreEqual(2, nCalled); //Both add new, and warning should be called
            // The suffix is appended to the source name, so the expected name is "testar1" and not
            // "TestAr1".
            Assert.AreEqual(iMD.Name + "1", newMdd.Name); // The name of new
        }

        [TestCase(0)]
        public void UseExistingAndInfoIfNamesAndTypesMatchesButNotDescription(int id)
        {
            var iMD = TestData.Keys.ElementAt(id);
            MetadataDefinition iIV4 = TestData[iMD];
            var nCalled = 0;
            string msg = "";
            // Info keeps only the last message it receives. The assertion then looks for the
            // source description text in that message.
            var analyzer =
                new MetaDataAnalyzer(new DummyAnalyzeHost())
                    {
                        TargetValues = new List<MetadataDefinition>() { iIV4 },
                        Info = (md, message) => { msg = message; },
                        UseExisting = (from, to) => { nCalled++; }
                    };
            analyzer.Analyze(iMD);
            Assert.AreEqual(1, nCalled); //Use existing should be called once
            Assert.IsTrue(msg.Contains("iv3description")); //The message should contain the existing descr.
        }

        [TestCase(1), TestCase(10)]
        public void NameConflictsShouldAlwaysBeSolved(int levels)
        {
            // This list is shared by every analyzer in the loop and grows each pass.
            var iIV4 = new List<MetadataDefinition>()
                           {new MetadataDefinition
                                {
                                    Name = "NameConflictTest",
                                    Description = "iv4description",
                                    MetadataType = ivcMDT.LongText,
                                    MetadataDefinitionType = MetadataDefinitionTypes.SourceValue
                                }
                           };
            // The source is Text (String in IV4) and the target is LongText, so the name clash comes with a
            // type mismatch and AddNew is expected.
            var iMD = new Iv3MetaData() { Name = "NameConflictTest", Description = "iv3description", MetaDataType = _iv3MdTypes[TypeText] };

            // Each pass adds the definition just planned to the targets. On pass i, names up to
            // NameConflictTest(i-1) are already taken, so the expected suffix is i, and with 10
            // levels the last name is "NameConflictTest10".
            for (int i = 1; i <= levels; i++)
            {
                MetadataDefinition newMdd = null;

                // A fresh analyzer each pass, given the same list reference, so it sees the
                // definitions added on earlier passes.
                var analyzer =
                    new MetaDataAnalyzer(new DummyAnalyzeHost())
                        {
                            TargetValues = iIV4,
                            AddNew = (from, to) => { newMdd = to;},
                        };
                analyzer.Analyze(iMD);

                Assert.AreEqual(iMD.Name + i, newMdd.Name); //The metadata object should be named with a correct suffix
                iIV4.Add(newMdd);
            }
        }

        [Test]
        public void RefreshOrAddKeepsOneEntryPerSourceDefinition()
        {
            var analysisData = new MigrationUI.Data.MetaDataAnalysisData();
            var planned = new MetadataDefinition { Name = "Rating" };
            var created = new MetadataDefinition { Id = 9, Name = "Rating" };
            // Ids 3 and 4 create two entries. The third call repeats id 3 with the created
            // definition, which should replace the planned one rather than add a third entry.
            analysisData.RefreshOrAdd(new Iv3MetaData { MetaDataId = 3 }, MigrationOperation.Add, planned);
            analysisData.RefreshOrAdd(new Iv3MetaData { MetaDataId = 4 }, MigrationOperation.Reuse, planned);
            analysisData.RefreshOrAdd(new Iv3MetaData { MetaDataId = 3 }, MigrationOperation.Add, created);

            Assert.AreEqual(2, analysisData.ActionList.Count);
            Assert.AreSame(created, analysisData.ActionList.Single(m => m.Iv3MetaData.MetaDataId == 3).Iv4MetaDataDefinition);
        }
        #endregion
    }
}

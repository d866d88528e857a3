/*
 * Checks two parts of the migration's vault analysis with NUnit. The first test adds pairs of
 * album-rights lists and metadata lists to one HashSet that uses RightsAndMetaComparer. After each
 * Add it asserts whether the pair was taken as new, so the expected results record which fields
 * the comparer tells apart and which it treats as equal. The second, parameterised test passes
 * flag combinations through VaultAnalyzer.GetVaultRoleFromIv3 and checks the roles it returns.
 * FakeAnalyseHost gives the analyzer's constructor a host to work with.
 */
using System.Collections.Generic;
using MigrationUI.Actions;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using ImageVault.Common.Data;
using ImageStoreNET.Classes.Data;
using MigrationUI.Data.Iv3;
using NUnit.Framework;

namespace MigrationUI.Test
{
    [TestFixture]
    public class VaultTests
    {
        /// <summary>
        /// Every Add goes into the same set in order, so each expected result depends on what the
        /// earlier adds left there; reordering or removing one Add changes the outcome of later
        /// ones.
        /// </summary>
        [Test]
        public void UniqueMetaDataAndRightsFormNewVaultTest()
        {
            // The rights fixtures A to G each change one thing: the int argument of an entry, the
            // bool flag, or, for D against C, only the order of the same two entries.
            var aRightsA = new List<AlbumRights>
                               {
                                   new AlbumRights(1, "Apa", true),
                                   new AlbumRights(1, "Ninja", true)
                               };
            // B differs from A only in the first entry's int value, 0 instead of 1.
            var aRightsB = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", true),
                                   new AlbumRights(1, "Ninja", true)
                               };
            // C differs from A only in the second entry's int value.
            var aRightsC = new List<AlbumRights>
                               {
                                   new AlbumRights(1, "Apa", true),
                                   new AlbumRights(0, "Ninja", true)
                               };
            // D holds the same two entries as C in reverse order.
            var aRightsD = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Ninja", true),
                                   new AlbumRights(1, "Apa", true)
                               };
            // E sets every int to 0 and every flag to false.
            var aRightsE = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", false),
                                   new AlbumRights(0, "Ninja", false)
                               };
            // F matches E except that both flags are true.
            var aRightsF = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", true),
                                   new AlbumRights(0, "Ninja", true)
                               };
            // G mixes the flags, false for the first entry and true for the second.
            var aRightsG = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", false),
                                   new AlbumRights(0, "Ninja", true)
                               };
            // Each metadata fixture is a one-element list with MetaDataId 1, so the ids never
            // separate them.
            var aMeta1 = new List<Iv3MetaData>
                             {
                                 new Iv3MetaData
                                     {
                                         AlbumMustBeEntered = true,
                                         Name = "NinjaMeta",
                                         Description = "MetaDescription",
                                         MustBeEntered = false,
                                         MetaDataId = 1
                                     },
                             };
            // aMeta2 has the same field values as aMeta1 but is a separate list and object, so
            // rejecting it expects the comparer to compare contents rather than references.
            var aMeta2 = new List<Iv3MetaData>
                             {
                                 new Iv3MetaData
                                     {
                                         AlbumMustBeEntered = true,
                                         Name = "NinjaMeta",
                                         Description = "MetaDescription",
                                         MustBeEntered = false,
                                         MetaDataId = 1
                                     }
                             };
            // aMeta3 changes only AlbumMustBeEntered from aMeta1.
            var aMeta3 = new List<Iv3MetaData>
                             {
                                 new Iv3MetaData
                                     {
                                         AlbumMustBeEntered = false,
                                         Name = "NinjaMeta",
                                         Description = "MetaDescription",
                                         MustBeEntered = false,
                                         MetaDataId = 1
                                     }
                             };
            // aMeta4 keeps aMeta3's flags but has different Name and Description text.
            var aMeta4 = new List<Iv3MetaData>
                             {
                                 new Iv3MetaData
                                     {
                                         AlbumMustBeEntered = false,
                                         Name = "Ninjameta",
                                         Description = "detadescription",
                                         MustBeEntered = false,
                                         MetaDataId = 1
                                     }
                             };
            // aMeta5 differs from aMeta4 only in MustBeEntered.
            var aMeta5 = new List<Iv3MetaData>
                             {
                                 new Iv3MetaData
                                     {
                                         AlbumMustBeEntered = false,
                                         Name = "Ninjameta",
                                         Description = "detadescription",
                                         MustBeEntered = true,
                                         MetaDataId = 1
                                     }
                             };

            // Add returns false when the comparer reports that an equal element is already in the
            // set, and every assertion below checks that return value.
            var aSet = new HashSet<RightsAndMetaData>(new RightsAndMetaComparer());

            bool wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta1 });
            Assert.IsTrue(wasInserted);
            // Expected to be rejected: the contents match the first pair even though the metadata
            // list is a different instance.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta2 });
            Assert.IsFalse(wasInserted);
            // Expected to be accepted, because AlbumMustBeEntered is the only field that differs
            // from the stored pair.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta3 });
            Assert.IsTrue(wasInserted);
            // Expected to be rejected: the only stored pair with the same flags holds aMeta3, so
            // different Name and Description text is not expected to form a new group.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta4 });
            Assert.IsFalse(wasInserted);
            // Expected to be accepted, because MustBeEntered takes part in the comparison.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta5 });
            Assert.IsTrue(wasInserted);

            // From here on the metadata stays aMeta4 and only the rights change; B is accepted
            // because one int value differs.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsB, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsC, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            // Expected to be rejected because D is C reordered, so the rights list is expected to
            // be compared without regard to order.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsD, MetaDataList = aMeta4 });
            Assert.IsFalse(wasInserted);
            // E, F and G are each accepted, so the bool flag of every entry counts toward the
            // grouping.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsE, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsF, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsG, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            // Other users and rights whose summed hashes are equal under Mono still form two groups.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = new List<AlbumRights> { new AlbumRights(31, "admin", true), new AlbumRights(1, "maja", true) }, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            // A HashSet calls the comparer's Equals when two hash codes match, so accepting this
            // pair shows that Equals, not the hash alone, decides.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = new List<AlbumRights> { new AlbumRights(5, "maria", true), new AlbumRights(0, "everyone", true) }, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
        }

        /// <summary>
        /// The rights arrive as a byte, while the cases are written as EffectiveAlbumRights flag
        /// combinations. Per GetVaultRoleFromIv3, any set containing Manage maps to Administrate
        /// regardless of the other bits. Otherwise the roles are OR-ed: Administrate gives
        /// Administrate, Write, CreateMasters or EditMetaData give FullControl, Read or ViewOnline
        /// give Read. No matching bit gives None.
        /// </summary>
        [TestCase(EffectiveAlbumRights.Manage, VaultRoles.Administrate, "IV3 Manage should become Administrate")]
        [TestCase(EffectiveAlbumRights.Manage | EffectiveAlbumRights.Write | EffectiveAlbumRights.Read, VaultRoles.Administrate, "IV3 Manage|Write|Read should become Administrate")]
        [TestCase(EffectiveAlbumRights.Administrate, VaultRoles.Administrate, "IV3 Administrate should become Administrate")]
        [TestCase(EffectiveAlbumRights.Administrate | EffectiveAlbumRights.Write, VaultRoles.Administrate | VaultRoles.FullControl, "IV3 Administrate|Write should become Administrate|FullControl")]
        [TestCase(EffectiveAlbumRights.Write | EffectiveAlbumRights.Read, VaultRoles.FullControl | VaultRoles.Read, "IV3 Write|Read should become FullControl|Read")]
        [TestCase(EffectiveAlbumRights.CreateMasters, VaultRoles.FullControl, "IV3 CreateMasters should become FullControl")]
        [TestCase(EffectiveAlbumRights.EditMetaData | EffectiveAlbumRights.ViewOnline, VaultRoles.FullControl | VaultRoles.Read, "IV3 EditMetaData|ViewOnline should become FullControl|Read")]
        [TestCase(EffectiveAlbumRights.ViewOnline, VaultRoles.Read, "IV3 ViewOnline should become Read")]
        [TestCase(EffectiveAlbumRights.Read, VaultRoles.Read, "IV3 Read should become Read")]
        [TestCase((EffectiveAlbumRights)0, VaultRoles.None, "IV3 no rights should become None")]
        public void RightsMapping(byte rights, VaultRoles resultingRoles, string desc)
        {
            // The fake host's methods do nothing, so the analyzer can be built without a real
            // host.
            var vAnalyzer = new VaultAnalyzer(new FakeAnalyseHost());
            // The byte received here is the TestCase flag value after NUnit converts it.
            VaultRoles vResult = vAnalyzer.GetVaultRoleFromIv3(rights);
            // NUnit reports desc when the roles do not match.
            Assert.AreEqual(vResult, resultingRoles, desc);
        }
    }
    /// <summary>
    /// Implements IAnalyseHost with empty bodies, so any analyzer output is discarded during tests.
    /// </summary>
    class FakeAnalyseHost : IAnalyseHost
    {
        /// <summary>
        /// Log messages are dropped at every level.
        /// </summary>
        public void Log(Level level, string message)
        {
        }

        /// <summary>
        /// Status updates are dropped.
        /// </summary>
        public void Status(string message)
        {
        }
    }

}

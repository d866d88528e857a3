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
        [Test]
        public void UniqueMetaDataAndRightsFormNewVaultTest()
        {
            var aRightsA = new List<AlbumRights>
                               {
                                   new AlbumRights(1, "Apa", true),
                                   new AlbumRights(1, "Ninja", true)
                               };
            var aRightsB = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", true),
                                   new AlbumRights(1, "Ninja", true)
                               };
            var aRightsC = new List<AlbumRights>
                               {
                                   new AlbumRights(1, "Apa", true),
                                   new AlbumRights(0, "Ninja", true)
                               };
            var aRightsD = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Ninja", true),
                                   new AlbumRights(1, "Apa", true)
                               };
            var aRightsE = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", false),
                                   new AlbumRights(0, "Ninja", false)
                               };
            var aRightsF = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", true),
                                   new AlbumRights(0, "Ninja", true)
                               };
            var aRightsG = new List<AlbumRights>
                               {
                                   new AlbumRights(0, "Apa", false),
                                   new AlbumRights(0, "Ninja", true)
                               };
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

            // The set relies entirely on RightsAndMetaComparer for equality, so each Add below
            // shows which fields that comparer treats as significant. The Assert after each Add
            // pins that behaviour down.
            var aSet = new HashSet<RightsAndMetaData>(new RightsAndMetaComparer());

            bool wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta1 });
            Assert.IsTrue(wasInserted);
            // aMeta2 is a separate list with the same values as aMeta1, so the comparer has to
            // compare contents rather than list references.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta2 });
            Assert.IsFalse(wasInserted);
            // Only AlbumMustBeEntered differs from aMeta1, and the set accepts it, so that flag
            // counts too.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta3 });
            Assert.IsTrue(wasInserted);
            // aMeta4 differs from aMeta3 only in Name and Description, yet it is rejected. Those
            // two texts must therefore stay out of the comparison; only the required-entry flags
            // and the id distinguish metadata here.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta4 });
            Assert.IsFalse(wasInserted);
            // Flipping MustBeEntered alone yields a new group, so that flag is part of the key.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsA, MetaDataList = aMeta5 });
            Assert.IsTrue(wasInserted);

            // From here the metadata stays fixed at aMeta4 and only the rights vary. aRightsB
            // differs from aRightsA only in the number given for "Apa", and that alone makes a
            // distinct group.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsB, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsC, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsD, MetaDataList = aMeta4 });
            // aRightsD holds the same entries as aRightsC, only in the opposite order. It is
            // rejected because C was already added with aMeta4, so the order of the rights list
            // must not affect equality.
            Assert.IsFalse(wasInserted);
            // aRightsE, F and G differ from one another only in the boolean flags, so each flag
            // combination forms its own group.
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsE, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsF, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
            wasInserted = aSet.Add(new RightsAndMetaData { AlbumRightsList = aRightsG, MetaDataList = aMeta4 });
            Assert.IsTrue(wasInserted);
        }

        /// <summary>
        /// The rights arrive as a byte, while the cases are written as EffectiveAlbumRights flag
        /// combinations. Per these cases, any set containing Administer maps to FullControl
        /// regardless of the other bits. Delete or Move with Use maps to Contribute. View and Use
        /// without those maps to View.
        /// </summary>
        [TestCase(EffectiveAlbumRights.Delete | EffectiveAlbumRights.Use | EffectiveAlbumRights.Move, VaultRoles.Contribute, "IV3 Delete|Use|Move should become Contribute")]
        [TestCase(EffectiveAlbumRights.View | EffectiveAlbumRights.Use | EffectiveAlbumRights.Move, VaultRoles.Contribute, "IV3 View|Use|Move should become Contribute")]
        [TestCase(EffectiveAlbumRights.Delete | EffectiveAlbumRights.Use | EffectiveAlbumRights.Move | EffectiveAlbumRights.Administer, VaultRoles.FullControl, "IV3 Delete|Use|Move|Administer should become FullControl")]
        [TestCase(EffectiveAlbumRights.Delete | EffectiveAlbumRights.Administer | EffectiveAlbumRights.Move, VaultRoles.FullControl, "IV3 Delete|Administer|Move should become FullControl")]
        [TestCase(EffectiveAlbumRights.Delete | EffectiveAlbumRights.Use | EffectiveAlbumRights.Move | EffectiveAlbumRights.Change, VaultRoles.Contribute, "IV3 Delete|Use|Move|Change should become Contribute")]
        [TestCase(EffectiveAlbumRights.View | EffectiveAlbumRights.Use, VaultRoles.View, "IV3 View|Use should become View")]
        [TestCase(EffectiveAlbumRights.Administer, VaultRoles.FullControl, "IV3 Administer should become FullControl")]
        [TestCase(EffectiveAlbumRights.All, VaultRoles.FullControl, "IV3 All should become FullControl")]
        [TestCase(EffectiveAlbumRights.None, VaultRoles.None, "IV3 None should become no rights")]
        [TestCase(EffectiveAlbumRights.None | EffectiveAlbumRights.All, VaultRoles.FullControl, "IV3 None|All should become FullControl")]
        [TestCase(EffectiveAlbumRights.View, VaultRoles.View, "IV3 View should become View")]
        public void RightsMapping(byte rights, VaultRoles resultingRoles, string desc)
        {
            // The analyzer needs a host, but this test checks only the returned role. A host that
            // ignores all output is enough.
            var vAnalyzer = new VaultAnalyzer(new FakeAnalyseHost());
            VaultRoles vResult = vAnalyzer.GetVaultRoleFromIv3(rights);
            Assert.AreEqual(vResult, resultingRoles, desc);
        }
    }
    /// <summary>
    /// This host discards every Log and Status message, so analyzers can run in tests without any
    /// UI or log sink.
    /// </summary>
    class FakeAnalyseHost : IAnalyseHost
    {
        public void Log(Level level, string message)
        {
        }

        public void Status(string message)
        {
        }
    }

}

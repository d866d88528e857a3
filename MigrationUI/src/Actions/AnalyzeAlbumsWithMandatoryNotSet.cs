/*
 * Reports an error for each ImageVault 3 album that has mandatory metadata where at least one of
 * its migration data objects lacks one of those mandatory fields. Albums are read through the API
 * and filtered first. Each album's objects are then matched by AlbumId against the full migration
 * object list.
 */
using System.Collections.Generic;
using System.Linq;
using ImageStoreNET.Classes.Data;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;

namespace MigrationUI.Actions
{
    [ActionDefinition(ActionTypeEnum.Analyze, 10, "Analyze albums with mandatory metadata not set.")]
    public class AnalyzeAlbumsWithMandatoryNotSet : ActionBase
    {
        public override void Execute(IAnalyseHost analyseHost)
        {
            List<Iv3Album> iv3Albums =
                IvSourceDb.Instance.GetAlbumsViaApi().Where(a => a.MetaData.Cast<MetaData>().Any(m => m.AlbumMustBeEntered)).ToList();

            foreach (Iv3Album iv3Album in iv3Albums)
            {
                bool hasMetaDataNotSet = false;
                // The migration object list is fetched again for every album and filtered by
                // AlbumId, so an album with no matching objects is never reported.
                IEnumerable<DataObject> dataObjects = IvSourceDb.Instance.GetDataObjectsForMigration().Where(d => d.AlbumId == iv3Album.Id);
                List<int> albumMetaDataIds = iv3Album.MetaData.Cast<MetaData>().Where(m => m.AlbumMustBeEntered).Select(m => m.MetaDataId).ToList();
                foreach (DataObject dataObject in dataObjects)
                {
                    List<int> dataObjectMetaDataIds = dataObject.MetaData.Cast<MetaData>().Select(m=>m.MetaDataId).ToList();
                    // Example: mandatory ids {3, 7} and object ids {3} fail the check, so the
                    // album is flagged; extra ids on the object do not matter.
                    if (!albumMetaDataIds.All(dataObjectMetaDataIds.Contains))
                    {
                        hasMetaDataNotSet = true;
                    }
                }
                if (hasMetaDataNotSet)
                {
                    analyseHost.Log(Level.Error, string.Format("ImageVault 3 album \"{0}\" contains images that do not have mandatory metadata set.", iv3Album.Name));
                }
            }
        }
    }
}

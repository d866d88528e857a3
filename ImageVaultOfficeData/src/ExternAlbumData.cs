/*
 * Serializable data object for one album, holding its id, name, parent album id and its metadata
 * and category lists, built on ExternDataBase.
 */
using System;
using System.Collections.Generic;

namespace ImageVaultOfficeData
{
    [Serializable]
    public class ExternAlbumData :ExternDataBase
    {
        public ExternAlbumData()
        {

        }
        /// <summary>
        /// The lists are stored as given rather than copied, so later changes by the caller show
        /// here, and the inherited Id is left at 0.
        /// </summary>
        public ExternAlbumData(int albumID, string albumName, int parentAlbumId, List<ExternMetaData> metadata, List<ExternCategory> categories)
        {
            AlbumID = albumID;
            AlbumName = albumName;
            ParentAlbumId = parentAlbumId;
            Metadata = metadata;
            Categories = categories;
        }
        public int AlbumID { get; set; }
        public string AlbumName { get; set; }
        public int ParentAlbumId { get; set; }
        public List<ExternMetaData> Metadata { get; set; }
        public List<ExternCategory> Categories { get; set; }
    }
}

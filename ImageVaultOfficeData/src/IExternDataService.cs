/*
 * Contract for fetching all albums, a single image by id, or the images of one album.
 */
using System.Collections.Generic;

namespace ImageVaultOfficeData
{
    public interface IExternDataService
    {
        List<ExternAlbumData> GetAlbums();
        ExternImageData GetImage(int imageId);
        List<ExternImageData> GetImagesByAlbum(int albumId);
    }
}

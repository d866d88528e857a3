/*
 * An in-memory IExternDataService holds one album and one image, and Main reads it the way a
 * client would. Main lists the albums, prints each album's metadata definitions and categories,
 * then for each image in the album fetches the image again by id and prints its categories,
 * metadata values and conversion formats. Image 10 is placed in album 2 through an id map that
 * GetImagesByAlbum reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImageVaultOfficeData;

namespace OfficeDataExample
{
    /// <summary>
    /// Example: a service fills an album and an image as it hands them to a client, and the
    /// client prints what it reads from them.
    /// </summary>
    public class ExampleDataService : IExternDataService
    {
        private readonly List<ExternAlbumData> _albums = new List<ExternAlbumData>();
        private readonly List<ExternImageData> _images = new List<ExternImageData>();
        /// <summary>
        /// Maps an image id to its album id. GetImagesByAlbum indexes this map for every image, so
        /// an image added to _images without an entry here throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, int> _imageAlbums = new Dictionary<int, int>();

        public ExampleDataService()
        {
            // At album level, metadata describes a field: its type, its translated name and
            // whether it is mandatory. The image's own metadata entry below carries only the
            // value.
            var title = new ExternMetaData { MetaDataID = 1, Name = "Title", TranslatedName = "Titel", Description = "The image's title",
                Mandatory = true, MetaDataTypeID = 3, MetaDataTypeName = "Text", MetaDataType = "Text" };
            // Album id 2 is the id that the image is mapped to below.
            _albums.Add(new ExternAlbumData(2, "Summer", 1, new List<ExternMetaData> { title },
                new List<ExternCategory> { new ExternCategory { CategoryID = 1, Name = "Nature" } }));

            var image = new ExternImageData(10, "tmp_10.jpg", "Beach day.jpg")
            {
                ConversionFormats = new[] { new ExternConversioFormatData(2, "Thumbnail"), new ExternConversioFormatData(3, "Web") },
                Categories = new List<string> { "Nature" },
                Metadata = new List<ExternMetaData> { new ExternMetaData { MetaDataID = 1, Name = "Title", Value = "Sunset" } }
            };
            _images.Add(image);
            // This assignment is what makes GetImagesByAlbum(2) return the image.
            _imageAlbums[image.ImageID] = 2;
        }

        public List<ExternAlbumData> GetAlbums()
        {
            // Returns the list itself rather than a copy, so any change a caller makes shows up in
            // the service.
            return _albums;
        }

        public ExternImageData GetImage(int imageId)
        {
            // Returns null for an unknown id.
            return _images.FirstOrDefault(i => i.ImageID == imageId);
        }

        public List<ExternImageData> GetImagesByAlbum(int albumId)
        {
            // Builds a new list on each call. For album 2 it holds image 10, and for any other
            // album id it is empty.
            return _images.Where(i => _imageAlbums[i.ImageID] == albumId).ToList();
        }
    }

    public static class Program
    {
        public static void Main()
        {
            IExternDataService service = new ExampleDataService();
            foreach (ExternAlbumData album in service.GetAlbums())
            {
                Console.WriteLine("Album {0} \"{1}\" (parent {2})", album.AlbumID, album.AlbumName, album.ParentAlbumId);
                foreach (ExternMetaData metaData in album.Metadata)
                    Console.WriteLine("  metadata {0} \"{1}\" ({2}){3}", metaData.MetaDataID, metaData.TranslatedName, metaData.MetaDataTypeName, metaData.Mandatory ? ", mandatory" : "");
                foreach (ExternCategory category in album.Categories)
                    Console.WriteLine("  category {0} \"{1}\"", category.CategoryID, category.Name);
                foreach (ExternImageData listed in service.GetImagesByAlbum(album.AlbumID))
                {
                    // Each listed image is fetched again by id, the way a client would load an
                    // image's details. Here both calls return the same object.
                    ExternImageData image = service.GetImage(listed.ImageID);
                    // string.Join flattens the category names, so this image prints "categories:
                    // Nature".
                    Console.WriteLine("  image {0} \"{1}\" (file {2}), categories: {3}", image.ImageID, image.OriginalFilename, image.TempFilename, string.Join(", ", image.Categories));
                    foreach (ExternMetaData metaData in image.Metadata)
                        Console.WriteLine("    {0} = {1}", metaData.Name, metaData.Value);
                    foreach (ExternConversioFormatData format in image.ConversionFormats)
                        Console.WriteLine("    conversion format {0} \"{1}\"", format.Id, format.TranslatedName);
                }
            }
        }
    }
}

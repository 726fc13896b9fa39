/*
 * Builds an authenticated JSON POST that inserts, updates or deletes the image of one catalog
 * item. The image travels inline as a base64 string in a nested details object, with optional file
 * type, size and pixel dimensions. The properties have internal setters, so code outside the
 * assembly sets them only through the constructor.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishItemImageRequest : Request
    {
        public enum ImageOperation
        {
            Insert,
            Update,
            Delete
        }

        public class ImageDetails
        {
            public string Base64Image { get; set; }
            public string FileType { get; set; }
            public long? SizeInBytes { get; set; }
            public int? WidthInPixels { get; set; }
            public int? HeightInPixels { get; set; }
        }

        public string ItemId { get; internal set; }
        public ImageOperation Operation { get; internal set; }
        public ImageDetails Image { get; internal set; }

        public PublishItemImageRequest(string accessToken, string itemId, ImageOperation operation, string base64Image, string fileType = null, long? sizeInBytes = null, int? widthInPixels = null, int? heightInPixels = null)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            ItemId = itemId;
            Operation = operation;
            // A details object is created for every operation, Delete included, so Image is never
            // null after construction, though the base64 string may be.
            Image = new ImageDetails
            {
                Base64Image = base64Image,
                FileType = fileType,
                SizeInBytes = sizeInBytes,
                WidthInPixels = widthInPixels,
                HeightInPixels = heightInPixels
            };
        }
    }
}

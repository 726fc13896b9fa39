/*
 * Authenticated JSON POST carrying optional cover and logo images. Each image holds base64
 * content, a file name and an operation that says whether to insert, update or delete it.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class PublishMerchantImagesRequest : Request
    {
        /// <summary>
        /// Both images default to null, so a caller can send just one of them.
        /// </summary>
        public PublishMerchantImagesRequest(string accessToken, ImageDetails cover = null, ImageDetails logo = null)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            Cover = cover;
            Logo = logo;
        }

        public ImageDetails Cover { get; set; }
        public ImageDetails Logo { get; set; }

        public class ImageDetails
        {
            /// <summary>
            /// Leaves every field null, Operation included.
            /// </summary>
            public ImageDetails()
            {

            }

            public ImageDetails(string base64Image, string fileName, ImageOperation? operation)
            {
                Base64Image = base64Image;
                FileName = fileName;
                Operation = operation;
            }

            public string Base64Image { get; set; }
            public string FileName { get; set; }

            /// <summary>
            /// Nullable, so an image can be sent without stating an operation.
            /// </summary>
            public ImageOperation? Operation { get; set; }
        }

        /// <summary>
        /// Values follow declaration order: Insert is 0, Update is 1, Delete is 2. Reordering them
        /// changes any numeric serialization.
        /// </summary>
        public enum ImageOperation
        {
            Insert,
            Update,
            Delete
        }         
    }
}

/*
 * Describes a stored item image and its thumbnail by host, container, folder and file name, and
 * turns those parts into an HTTPS URL. GetImageUrl picks the full or thumbnail folder and hands it
 * to the static builder, which the upload response also reuses.
 */
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantItemImage
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }

        /// <summary>
        /// Descrição da imagem. Utilizada para fins de acessibilidade.
        /// </summary>
        public string Description { get; set; }


        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FilePath { get; set; }
        public string ThumbnailFilePath { get; set; }
        public string HostAddress { get; set; }
        public string ContainerName { get; set; }
        
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public string GetImageUrl(bool thumbnail = false) => BuildImageUrl(HostAddress, ContainerName, thumbnail ? ThumbnailFilePath : FilePath, FileName);

        internal static string BuildImageUrl(string hostAddress, string containerName, string filePath, string fileName)
        {
            // If any part is null or empty, the result is null rather than a malformed URL.
            if (string.IsNullOrEmpty(hostAddress) || string.IsNullOrEmpty(containerName) || string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(fileName))
                return null;
            return $"https://{hostAddress.TrimEnd('/')}/{containerName.Trim('/')}/{filePath.TrimStart('/')}{(filePath.EndsWith("/") ? "" : "/")}{fileName}";
        }
    }
}

using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// Describes the stored upload. GetImageUrl follows the same rules as MerchantItemImage.
    /// </summary>
    public class UploadItemImageResponse : Response
    {
        public Guid Id {get; set;}
        public Guid ItemId {get; set;}
        public string FileName {get; set;}
        public string FileType {get; set;}
     
        /// <summary>
        /// Diretório onde está armazenada a imagem no armazenamento.
        /// Ex: (/merchants/{merchantId}/items/)
        /// </summary>
        public string FilePath {get; set;}

        /// <summary>
        /// Diretório onde está armazenada a miniatura da imagem no armazenamento.
        /// Ex: (/merchants/{merchantId}/items/thumbnails/)
        /// </summary>
        public string ThumbnailFilePath {get; set;}

        /// <summary>
        /// Endereço onde é possível encontrar o armazenamento do arquivo, que poderá ser acessado via HTTPS.
        /// </summary>
        public string HostAddress {get; set;}

        /// <summary>
        /// Nome do container que armazena o arquivo.
        /// </summary>
        public string ContainerName {get; set;}
        public int? WidthInPixels { get; set; }
        public int? HeightInPixels { get; set; }
        public long? SizeInBytes { get; set; }
        /// <summary>
        /// IsProcessed reports whether the service has finished processing the upload.
        /// </summary>
        public bool IsProcessed { get; set; }
        public DateTime RequestedAt { get; set; }

        /// <summary>
        /// Returns null if host, container, path or file name is empty. FilePath needs a trailing
        /// '/'.
        /// </summary>
        public string GetImageUrl(bool thumbnail = false) => MerchantItemImage.BuildImageUrl(HostAddress, ContainerName, thumbnail ? ThumbnailFilePath : FilePath, FileName);
    }
}

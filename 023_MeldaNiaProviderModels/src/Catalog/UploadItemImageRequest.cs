using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Serialization;

using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.CatalogSync;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// Request de upload da foto de um item. O arquivo viaja como <c>multipart/form-data</c>; imagens acima de
    /// <see cref="MaxRequestSizeInBytes"/> sao rejeitadas antes do envio. <see cref="Origin"/> identifica o
    /// sistema que originou a operacao.
    /// </summary>
    public class UploadItemImageRequest : Request, IMultipartRequest
    {
        /// <summary>
        /// Multipart field names. They must match the names the service reads.
        /// </summary>
        private const string FileField = "file";
        private const string OriginField = "origin";

        /// <summary>Teto de bytes da imagem aceita pela requisicao.</summary>
        public const long MaxRequestSizeInBytes = 12L * 1024 * 1024; // 12 MiB

        /// <summary>
        /// The extension lookup ignores case, so ".JPG" resolves to image/jpeg.
        /// </summary>
        private static readonly IDictionary<string, string> ContentTypesByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".webp", "image/webp" }
        };

        /// <summary>Identificador obrigatorio do estabelecimento.</summary>
        public string MerchantId { get; internal set; }

        /// <summary>GUID do item (mesmo espaco do <c>MerchantItem.Id</c>) cuja foto sera atualizada.</summary>
        public string ItemId { get; internal set; }

        /// <summary>Sistema que originou a operacao; enviado no campo de formulario <c>origin</c>.</summary>
        public CatalogChangeOrigin Origin { get; internal set; }

        /// <summary>Bytes brutos da imagem (at&#233; <see cref="MaxRequestSizeInBytes"/>).</summary>
        [JsonIgnore]
        public byte[] FileContent { get; internal set; }

        /// <summary>Nome do arquivo COM extensao (ex.: <c>pizza.jpg</c>).</summary>
        public string FileName { get; internal set; }

        /// <summary>MIME type da imagem (ex.: <c>image/jpeg</c>); derivado da extensao quando omitido.</summary>
        public string FileContentType { get; internal set; }

        /// <param name="origin">
        /// Sistema que origina a foto; por padrao, o PDV.
        /// </param>
        /// <param name="fileContentType">
        /// MIME type do arquivo; quando omitido, derivado de <paramref name="fileName"/> (PNG/JPEG/WebP), com fallback
        /// <c>application/octet-stream</c> para extensao desconhecida.
        /// </param>
        public UploadItemImageRequest(string accessToken, string merchantId, string itemId, byte[] fileContent, string fileName, CatalogChangeOrigin origin = CatalogChangeOrigin.Pdv, string fileContentType = null)
        {
            // Validation runs first, so invalid input throws before any request state or
            // authentication header is set.
            Validate(merchantId, itemId, fileContent, fileName);

            ContentType = ContentType.MultipartFormData;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
            ItemId = itemId;
            Origin = origin;
            // The array is kept by reference. Changing it afterwards changes what gets uploaded.
            FileContent = fileContent;
            FileName = fileName;
            // A null or empty type is derived from the file name, and an unknown extension falls
            // back to application/octet-stream.
            FileContentType = string.IsNullOrEmpty(fileContentType) ? ResolveContentType(fileName) : fileContentType;
        }

        /// <summary>
        /// Carrega um arquivo de imagem do disco e monta a request, derivando o MIME type da extensao do nome.
        /// </summary>
        public static UploadItemImageRequest FromFile(string accessToken, string merchantId, string itemId, string filePath, CatalogChangeOrigin origin = CatalogChangeOrigin.Pdv)
        {
            // An empty path also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));

            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists) throw new FileNotFoundException($"Arquivo de imagem não encontrado.", filePath);
            // The size is checked from file metadata before any bytes are read, so an oversized
            // file is never loaded into memory.
            if (fileInfo.Length > MaxRequestSizeInBytes) throw new ArgumentException(BuildTooLargeMessage(fileInfo.Length), nameof(filePath));

            return new UploadItemImageRequest(
                accessToken,
                merchantId,
                itemId,
                File.ReadAllBytes(filePath),
                Path.GetFileName(filePath),
                origin);
        }

        private static void Validate(string merchantId, string itemId, byte[] fileContent, string fileName)
        {
            if (string.IsNullOrEmpty(merchantId)) throw new ArgumentNullException(nameof(merchantId));
            if (string.IsNullOrEmpty(itemId)) throw new ArgumentNullException(nameof(itemId));
            // Both null and zero-length content are rejected.
            if (fileContent == null || fileContent.Length == 0) throw new ArgumentException($"Informe os bytes da imagem.", nameof(fileContent));
            if (fileContent.Length > MaxRequestSizeInBytes) throw new ArgumentException(BuildTooLargeMessage(fileContent.Length), nameof(fileContent));
            // Only emptiness is checked here. A name without an extension passes and then gets
            // application/octet-stream.
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentException($"Informe o nome do arquivo com extensão (ex.: pizza.jpg).", nameof(fileName));
        }

        private static string BuildTooLargeMessage(long sizeInBytes)
        {
            // Integer division rounds down. For example, 20,971,520 bytes reports 20 MB.
            return string.Format("A imagem tem {0} MB e o teto da requisição é {1} MB.", sizeInBytes / 1024 / 1024, MaxRequestSizeInBytes / 1024 / 1024);
        }

        private static string ResolveContentType(string fileName)
        {
            // A name with no extension gives an empty string, which misses the map and falls
            // through to the fallback.
            string extension = Path.GetExtension(fileName ?? string.Empty);

            return ContentTypesByExtension.TryGetValue(extension ?? string.Empty, out string contentType) ? contentType : "application/octet-stream";
        }

        #region IMultipartRequest — campos derivados dos parametros do construtor

        string IMultipartRequest.FileFieldName => FileField;

        /// <summary>
        /// A new dictionary is built on each read. The enum name, such as "Pdv", goes in the origin
        /// field.
        /// </summary>
        IDictionary<string, string> IMultipartRequest.FormFields => new Dictionary<string, string>
        {
            { OriginField, Origin.ToString() }
        };

        #endregion
    }
}

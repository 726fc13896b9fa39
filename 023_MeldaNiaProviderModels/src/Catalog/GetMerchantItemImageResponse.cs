using System;
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// Resposta da consulta da imagem de um item. Os campos da imagem vêm na raiz
    /// do corpo (ItemId, FileName, FilePath, ...).
    /// </summary>
    public class GetMerchantItemImageResponse : Response
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FilePath { get; set; }
        public string ThumbnailFilePath { get; set; }
        public string HostAddress { get; set; }
        public string ContainerName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Metadados do processamento assíncrono de publicação da imagem. São
        /// nullable para registros que não trazem esses campos.
        /// </summary>
        public ItemImageProcessingStatus? ProcessingStatus { get; set; }
        public DateTime? ProcessingRequestedAt { get; set; }
        public string ProcessingFailureReason { get; set; }

        /// <summary>
        /// Tempo em Pending além do qual a publicação é considerada travada e a
        /// imagem deve ser reenviada.
        /// </summary>
        public static readonly TimeSpan DefaultPendingTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Verdadeiro quando a imagem tem nome de arquivo e o processamento concluiu
        /// (sem status = concluído).
        /// </summary>
        [JsonIgnore]
        public bool IsPublished => !string.IsNullOrEmpty(FileName)
            && (ProcessingStatus ?? ItemImageProcessingStatus.Completed) == ItemImageProcessingStatus.Completed;

        /// <summary>
        /// Verdadeiro quando o processamento falhou ou está em Pending há mais tempo
        /// que <paramref name="pendingTimeout"/> (padrão <see cref="DefaultPendingTimeout"/>).
        /// </summary>
        public bool NeedsResend(TimeSpan? pendingTimeout = null)
        {
            if (ProcessingStatus == ItemImageProcessingStatus.Failed)
                return true;

            // Without a request time the age of a Pending image cannot be measured, so it is not
            // resent.
            if (ProcessingStatus != ItemImageProcessingStatus.Pending || !ProcessingRequestedAt.HasValue)
                return false;

            // Local times are converted to UTC before they are compared with UtcNow. Utc and
            // Unspecified values are used unchanged.
            var requested = ProcessingRequestedAt.Value.Kind == DateTimeKind.Local
                ? ProcessingRequestedAt.Value.ToUniversalTime()
                : ProcessingRequestedAt.Value;

            // The age must strictly exceed the timeout. With the 5-minute default, a request made
            // 6 minutes ago returns true and one made exactly 5 minutes ago returns false.
            return DateTime.UtcNow - requested > (pendingTimeout ?? DefaultPendingTimeout);
        }

        /// <summary>
        /// Monta a URL pública da imagem a partir do registro retornado; com
        /// <paramref name="thumbnail"/> usa o caminho da miniatura.
        /// </summary>
        public string GetImageUrl(bool thumbnail = false)
        {
            // Passes ThumbnailFilePath instead of FilePath when thumbnail is true. Host, container
            // and file name stay the same.
            return MerchantItemImage.BuildImageUrl(HostAddress, ContainerName, thumbnail ? ThumbnailFilePath : FilePath, FileName);
        }

        /// <summary>
        /// Retrocompatibilidade: projeta os campos da raiz em <see cref="MerchantItemImage"/>.
        /// O setter ignora o valor.
        /// </summary>
        [JsonIgnore]
        [Obsolete("A resposta é flat. Use os campos direto (response.FileName, response.GetImageUrl()).")]
        public MerchantItemImage Image
        {
            // Builds a new object on every read, so changes made to the returned object are never
            // stored. The processing fields are not copied.
            get => new MerchantItemImage
            {
                Id = Id,
                ItemId = ItemId,
                Description = Description,
                FileName = FileName,
                FileType = FileType,
                FilePath = FilePath,
                ThumbnailFilePath = ThumbnailFilePath,
                HostAddress = HostAddress,
                ContainerName = ContainerName,
                CreatedAt = CreatedAt,
                UpdatedAt = UpdatedAt,
            };
            // The empty setter accepts assignments from older callers and drops them. JsonIgnore
            // keeps the property out of serialization.
            set { }
        }
    }
}

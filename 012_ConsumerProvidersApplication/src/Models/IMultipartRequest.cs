using System.Collections.Generic;

namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Interface para requisições multipart/form-data com suporte a arquivos.
    /// </summary>
    public interface IMultipartRequest
    {
        /// <summary>
        /// Nome do campo de arquivo (ex: "file", "attachment", "document").
        /// </summary>
        string FileFieldName { get; }

        /// <summary>
        /// Nome do arquivo (ex: "documento.pdf", "imagem.jpg").
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Tipo de conteúdo do arquivo (ex: "application/pdf", "image/jpeg").
        /// </summary>
        string FileContentType { get; }

        /// <summary>
        /// Conteúdo do arquivo em bytes.
        /// </summary>
        byte[] FileContent { get; }

        /// <summary>
        /// Campos adicionais do formulário (chave-valor).
        /// </summary>
        IDictionary<string, string> FormFields { get; }
    }
}

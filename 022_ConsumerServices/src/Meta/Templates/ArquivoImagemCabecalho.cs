/*
 * Wraps header image bytes with their file name and detects the content type once, at
 * construction.
 */
namespace Consumer.Services.Meta.Templates
{
    public sealed class ArquivoImagemCabecalho
    {
        public ArquivoImagemCabecalho(byte[] conteudo, string? nomeArquivo)
        {
            Conteudo = conteudo;
            NomeArquivo = nomeArquivo;
            TipoConteudo = ImagemCabecalhoMeta.IdentificarTipo(conteudo);
        }

        public byte[] Conteudo { get; }
        public string? NomeArquivo { get; }

        public string TipoConteudo { get; }
        /// <summary>
        /// Rounds up to whole kilobytes: 1025 bytes gives (1025 + 1023) / 1024 = 2, while null or
        /// empty content gives 0.
        /// </summary>
        public int TamanhoKb => Conteudo == null ? 0 : (Conteudo.Length + 1023) / 1024;
    }
}

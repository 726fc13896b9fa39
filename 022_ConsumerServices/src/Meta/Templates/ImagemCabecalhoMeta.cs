using System.Globalization;
using System.Linq;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Limites e predicados da imagem de cabeçalho do template.
    /// </summary>
    public static class ImagemCabecalhoMeta
    {
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes. A file of exactly this size passes, because the check
        /// below uses &gt;.
        /// </summary>
        public const int TamanhoMaximoBytes = 5 * 1024 * 1024;

        public const string TipoJpeg = "image/jpeg";
        public const string TipoPng = "image/png";

        private static readonly byte[] AssinaturaJpeg = { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] AssinaturaPng = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly CultureInfo CulturaBrasil = new CultureInfo("pt-BR");

        /// <summary>
        /// Reconhece o formato pelos bytes, e não pela extensão do nome: JPEG
        /// e PNG. Qualquer outro retorna nulo.
        /// </summary>
        public static string IdentificarTipo(byte[] conteudo)
        {
            // The JPEG and PNG signatures share no first byte, so the order of these checks does
            // not change the result.
            if (ComecaCom(conteudo, AssinaturaJpeg)) return TipoJpeg;
            if (ComecaCom(conteudo, AssinaturaPng)) return TipoPng;
            return null;
        }

        /// <summary>
        /// Linha de análise da imagem, no mesmo formato das demais linhas da
        /// checagem de template. Sem imagem a linha fica "pendente".
        /// </summary>
        public static ItemAnaliseTemplate Avaliar(ArquivoImagemCabecalho imagem, string elemento)
        {
            // A missing or empty image is Pendente rather than Erro, but both block sending.
            if (imagem == null || imagem.Conteudo == null || imagem.Conteudo.Length == 0)
            {
                return ItemAnaliseTemplate.Pendente(elemento, "Selecione a imagem (JPG ou PNG, até 5 MB).");
            }

            // A null TipoConteudo means the bytes matched neither signature.
            if (imagem.TipoConteudo == null)
            {
                return ItemAnaliseTemplate.Erro(elemento, "A imagem precisa ser JPG ou PNG.");
            }

            if (imagem.Conteudo.Length > TamanhoMaximoBytes)
            {
                // The size is shown in binary megabytes with the pt-BR decimal comma. For example,
                // 6,291,456 bytes is shown as "6,0".
                string mb = (imagem.Conteudo.Length / 1048576d).ToString("0.0", CulturaBrasil);
                return ItemAnaliseTemplate.Erro(elemento, $"A imagem tem {mb} MB. O limite é 5 MB.");
            }

            return ItemAnaliseTemplate.Ok(elemento, $"{imagem.NomeArquivo} · {imagem.TamanhoKb} KB");
        }

        private static bool ComecaCom(byte[] conteudo, byte[] assinatura)
        {
            // The length test comes first, so content shorter than the signature returns false
            // instead of indexing past the end.
            return conteudo != null
                && conteudo.Length >= assinatura.Length
                && assinatura.Select((b, i) => conteudo[i] == b).All(igual => igual);
        }
    }
}

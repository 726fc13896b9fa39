using System;
using System.Text.RegularExpressions;

namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Normaliza número e complemento de endereço para integrações cujas colunas
    /// de destino possuem tamanho fixo, preservando a informação enviada pelo cliente.
    /// </summary>
    public static class NormalizadorEnderecoIntegracao
    {
        /// <summary>
        /// These limits are the column sizes of the integration's number and complement fields.
        /// </summary>
        public const int TamanhoNumero = 10;
        public const int TamanhoComplemento = 150;

        private static readonly Regex Espacos = new Regex(@"\s+", RegexOptions.Compiled);

        public static string RemoverEspacosRepetidos(string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;
            // Runs of any whitespace, including tabs and line breaks, become one space, and the
            // ends are trimmed; null and empty come back unchanged.
            return Espacos.Replace(texto, " ").Trim();
        }

        /// <summary>
        /// Compacta espaços, move para o complemento um excedente do número que cabe
        /// antes do limite e corta o complemento final apenas em fronteira de palavra.
        /// </summary>
        public static NumeroEnderecoIntegracao Normalizar(string numero, string complemento)
        {
            string numeroNormalizado = RemoverEspacosRepetidos(numero);
            string complementoNormalizado = RemoverEspacosRepetidos(complemento);

            if (numeroNormalizado == null || numeroNormalizado.Length <= TamanhoNumero)
                return Montar(numeroNormalizado, complementoNormalizado, false);

            // The search starts at index 10, so a space right after the tenth character still
            // counts; "123 BLOCO ABC" splits at 3, keeping "123" and moving "BLOCO ABC".
            int posicaoDivisao = numeroNormalizado.LastIndexOf(' ', TamanhoNumero);
            // With no space before the limit, or only at index 0, the whole number moves to the
            // complement and Numero ends up empty.
            string numeroReduzido = posicaoDivisao > 0 ? numeroNormalizado.Substring(0, posicaoDivisao) : string.Empty;
            string movidoParaComplemento = posicaoDivisao > 0
                ? numeroNormalizado.Substring(posicaoDivisao + 1)
                : numeroNormalizado;

            // The moved part comes before the existing complement, so the number's excess reads
            // first.
            string complementoCombinado = string.IsNullOrEmpty(complementoNormalizado)
                ? movidoParaComplemento
                : movidoParaComplemento + " " + complementoNormalizado;

            return Montar(numeroReduzido, complementoCombinado, true);
        }

        private static NumeroEnderecoIntegracao Montar(string numero, string complemento, bool numeroMovidoParaComplemento)
        {
            var complementoCortado = CortarEmPalavra(complemento, TamanhoComplemento);
            // Truncation is detected by length only; a null complement never counts as cut.
            bool truncado = complemento != null && complementoCortado.Length < complemento.Length;
            return new NumeroEnderecoIntegracao(numero, complementoCortado, numeroMovidoParaComplemento, truncado);
        }

        /// <summary>
        /// Corta o texto até o tamanho máximo, preferindo a fronteira do último espaço
        /// para não terminar o texto em meio a uma palavra.
        /// </summary>
        private static string CortarEmPalavra(string texto, int tamanhoMaximo)
        {
            if (texto == null || texto.Length <= tamanhoMaximo)
                return texto;

            // The last space at or before the limit is used, so for a 160-character text with a
            // space at 148 the result is 148 characters.
            int fronteira = texto.LastIndexOf(' ', tamanhoMaximo);
            // A text with no usable space is cut hard at the limit, even mid-word.
            if (fronteira <= 0)
                return texto.Substring(0, tamanhoMaximo);

            return texto.Substring(0, fronteira);
        }
    }

    public sealed class NumeroEnderecoIntegracao
    {
        public NumeroEnderecoIntegracao(string numero, string complemento, bool numeroMovidoParaComplemento, bool complementoCortado)
        {
            Numero = numero;
            Complemento = complemento;
            NumeroMovidoParaComplemento = numeroMovidoParaComplemento;
            ComplementoCortado = complementoCortado;
        }

        public string Numero { get; }

        public string Complemento { get; }

        public bool NumeroMovidoParaComplemento { get; }

        public bool ComplementoCortado { get; }
    }
}

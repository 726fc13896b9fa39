/*
 * Validates a coupon code typed for a template's copy-code button and returns a single analysis
 * item.
 */
using System.Text.RegularExpressions;

namespace Consumer.Services.Meta.Templates
{
    public static class CupomTemplateMeta
    {
        public const int TamanhoMaximo = 20;

        private static readonly Regex RegexCodigo = new Regex("^[A-Za-z0-9]+$");

        /// <summary>
        /// The checks run in order on the trimmed code: empty is pending, more than 20 characters
        /// is an error, and anything other than ASCII letters and digits is an error. For example,
        /// " ab12 " passes and is shown as AB12, while "ab-12" fails the pattern.
        /// </summary>
        public static ItemAnaliseTemplate Avaliar(string? codigo, string elemento)
        {
            var valor = codigo?.Trim() ?? string.Empty;

            if (valor.Length == 0)
            {
                return ItemAnaliseTemplate.Pendente(elemento, "Informe o código do cupom.");
            }

            if (valor.Length > TamanhoMaximo)
            {
                return ItemAnaliseTemplate.Erro(elemento,
                    "O código pode ter até " + TamanhoMaximo + " caracteres.");
            }

            if (!RegexCodigo.IsMatch(valor))
            {
                return ItemAnaliseTemplate.Erro(elemento, "Use só letras e números, sem espaços.");
            }

            return ItemAnaliseTemplate.Ok(elemento, "Código " + valor.ToUpperInvariant());
        }
    }
}

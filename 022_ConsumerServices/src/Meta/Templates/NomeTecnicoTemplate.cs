using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVONO.Common;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Derivação do identificador técnico do template na Meta a partir do nome
    /// amigável: minúsculas, sem acentos, espaços viram underscore
    /// ("Cupom de desconto" → cupom_de_desconto).
    /// </summary>
    public static class NomeTecnicoTemplate
    {
        private const int TamanhoMaximoBase = 50;
        private const string NomePadrao = "modelo_consumer";
        /// <summary>
        /// Each run of characters outside a-z and 0-9 becomes a single underscore.
        /// </summary>
        private static readonly Regex RegexForaDoPadrao = new Regex(@"[^a-z0-9]+");

        /// <summary>
        /// Gera o nome técnico e, se já existir nos nomes em uso, acrescenta
        /// sufixo numérico (cupom_de_desconto_2, _3...).
        /// </summary>
        public static string Gerar(string nomeAmigavel, IEnumerable<string> nomesEmUso)
        {
            string basePadrao = Normalizar(nomeAmigavel);
            // Names are compared case-insensitively, and a null list counts as no names in use.
            HashSet<string> emUso = new HashSet<string>(nomesEmUso ?? Enumerable.Empty<string>(), System.StringComparer.OrdinalIgnoreCase);

            string candidato = basePadrao;
            // The suffix starts at 2, because the unsuffixed base counts as the first name.
            int sufixo = 2;
            while (emUso.Contains(candidato))
            {
                candidato = $"{basePadrao}_{sufixo}";
                sufixo++;
            }
            return candidato;
        }

        public static string Normalizar(string nomeAmigavel)
        {
            string semAcento = FormatacaoHelper.RemoverAcentos(nomeAmigavel ?? string.Empty).ToLowerInvariant();
            // Accents are removed and the text is lowercased before the regex runs. For example,
            // "Promoção -- Julho!" becomes "promocao_julho".
            string soPadrao = RegexForaDoPadrao.Replace(semAcento, "_").Trim('_');

            if (soPadrao.Length > TamanhoMaximoBase)
            {
                // The base is cut to 50 characters and then loses any trailing underscore, so it
                // may end up shorter. The suffix from Gerar is added after this cut.
                soPadrao = soPadrao.Substring(0, TamanhoMaximoBase).TrimEnd('_');
            }

            // Null input, or input made only of symbols, falls back to "modelo_consumer".
            return soPadrao.Length == 0 ? NomePadrao : soPadrao;
        }
    }
}

/*
 * Produces a form of a named parameter value that is fit for logging. Names matching a
 * sensitive-word pattern show only a filled or empty marker. Other values have line breaks
 * flattened and are cut to 120 characters. When the declared type is numeric, boolean or
 * date/time, the name check is skipped.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Consumer.Common.Coleta
{
    public static class MascaraParametro
    {
        private const string Preenchido = "***** (preenchido)";
        private const string Vazio = "(vazio)";
        private const int TamanhoMaximoValor = 120;

        /// <summary>
        /// Matches a fragment anywhere in the name, ignoring case, so "ApiKey" or "UserPassword"
        /// both count as sensitive.
        /// </summary>
        private static readonly Regex NomesSensiveis = new Regex(
            @"token|senha|password|pwd|secret|chave|key|refresh|credenc|auth|bearer|pin|licen|serial|hash|cvv|onboarddata|assinatura|certific|appshopid|clientid|csc",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly string[] TiposNaoTextuais = new[]
        {
            "bool", "boolean", "int", "int16", "int32", "int64", "integer", "long",
            "short", "byte", "decimal", "double", "single", "float", "datetime",
            "date", "time", "timespan"
        };

        public static bool EhSensivel(string nomeParametro)
        {
            return !string.IsNullOrEmpty(nomeParametro) && NomesSensiveis.IsMatch(nomeParametro);
        }

        public static bool EhTipoNaoTextual(string tipo)
        {
            if (string.IsNullOrEmpty(tipo))
                return false;

            // The type name is trimmed and compared ignoring case, so " Int32 " matches.
            return TiposNaoTextuais.Contains(tipo.Trim(), StringComparer.OrdinalIgnoreCase);
        }

        public static string Exibir(string nomeParametro, string valor, string tipo)
        {
            // Passing a null name makes EhSensivel false, so values of these types are never
            // masked.
            if (EhTipoNaoTextual(tipo))
                return Exibir(null, valor);

            return Exibir(nomeParametro, valor);
        }

        public static string Exibir(string nomeParametro, string valor)
        {
            bool vazio = string.IsNullOrWhiteSpace(valor);

            // A sensitive value never reaches the output; only whether it was blank is shown.
            if (EhSensivel(nomeParametro))
                return vazio ? Vazio : Preenchido;

            if (vazio)
                return Vazio;

            // CR and LF each become a space, so "a\r\nb" becomes "a  b" with two spaces.
            string normalizado = valor.Replace("\r", " ").Replace("\n", " ").Trim();

            if (normalizado.Length <= TamanhoMaximoValor)
                return normalizado;

            // A longer value keeps its first 120 characters plus "...", giving at most 123
            // characters.
            return normalizado.Substring(0, TamanhoMaximoValor) + "...";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace CALVONO.Common
{
    /// <summary>
    /// Loose conversions of database and form values (null and DBNull read as "no value", text that
    /// does not parse reads as the default) and small text, phone and calendar helpers.
    /// </summary>
    public static class Helper
    {
        /// <summary>Name of this station (the machine name).</summary>
        public static string NomeEstacao => Environment.MachineName;

        public static bool IsNull(object valor)
        {
            return valor == null || valor is DBNull;
        }

        private static bool Vazio(object valor)
        {
            return IsNull(valor) || (valor is string s && string.IsNullOrWhiteSpace(s));
        }

        private static T Converter<T>(object valor, Func<object, T> conversao, T padrao)
        {
            if (Vazio(valor))
                return padrao;
            try
            {
                return conversao(valor is string s ? s.Trim() : valor);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return padrao;
            }
        }

        #region Números

        public static short ToInt16(object valor) => Converter(valor, v => Convert.ToInt16(v), (short)0);

        public static short? ToInt16OrNull(object valor) => Converter<short?>(valor, v => Convert.ToInt16(v), null);

        public static int ToInt32(object valor) => Converter(valor, v => Convert.ToInt32(v), 0);

        public static int? ToInt32OrNull(object valor) => Converter<int?>(valor, v => Convert.ToInt32(v), null);

        public static long? ToInt64OrNull(object valor) => Converter<long?>(valor, v => Convert.ToInt64(v), null);

        public static uint ToUInt32(object valor) => Converter(valor, v => Convert.ToUInt32(v), 0u);

        public static decimal ToDecimal(object valor) => Converter(valor, v => Convert.ToDecimal(v), 0m);

        public static decimal? ToDecimalOrNull(object valor) => Converter<decimal?>(valor, v => Convert.ToDecimal(v), null);

        /// <summary>Rounds to <paramref name="casas"/> places, halves away from zero (money rounding).</summary>
        public static decimal? ToDecimalRound(this decimal valor, int casas)
        {
            return Math.Round(valor, casas, MidpointRounding.AwayFromZero);
        }

        /// <summary>Same rounding for a nullable value; null stays null.</summary>
        public static decimal? ToDecimalRound(this decimal? valor, int casas) => valor?.ToDecimalRound(casas);

        public static double? ToDoubleOrNull(object valor) => Converter<double?>(valor, v => Convert.ToDouble(v), null);

        /// <summary>True when <paramref name="valor"/> lies between both bounds, inclusive.</summary>
        public static bool IsBetween(int valor, int minimo, int maximo)
        {
            return valor >= minimo && valor <= maximo;
        }

        #endregion

        #region Booleanos, caracteres, enums

        /// <summary>
        /// Reads bool, numbers (non-zero is true) and text: "true", "S"/"SIM", "Y", "1" are true.
        /// </summary>
        public static bool ToBoolean(object valor) => ToBooleanOrNull(valor) ?? false;

        public static bool? ToBooleanOrNull(object valor)
        {
            if (Vazio(valor))
                return null;

            switch (valor)
            {
                case bool b:
                    return b;
                case string s:
                    s = s.Trim().ToUpperInvariant();
                    if (s == "TRUE" || s == "S" || s == "SIM" || s == "Y" || s == "YES" || s == "1")
                        return true;
                    if (s == "FALSE" || s == "N" || s == "NAO" || s == "NÃO" || s == "NO" || s == "0")
                        return false;
                    return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n != 0 : null;
                case char c:
                    return ToBooleanOrNull(c.ToString());
                default:
                    return Converter<bool?>(valor, v => Convert.ToDecimal(v) != 0, null);
            }
        }

        /// <summary>"S" (any case) is true; anything else, null included, is false.</summary>
        public static bool ToBooleanSN(object valor)
        {
            return !IsNull(valor) && string.Equals(valor.ToString().Trim(), "S", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>First character of the value, or '\0' when there is none.</summary>
        public static char ToChar(object valor)
        {
            if (IsNull(valor))
                return '\0';
            if (valor is char c)
                return c;
            var texto = valor.ToString();
            return texto.Length > 0 ? texto[0] : '\0';
        }

        public static T ToEnum<T>(string valor) where T : struct
        {
            return (T)Enum.Parse(typeof(T), valor, true);
        }

        #endregion

        #region Datas

        public static DateTime ToDateTime(object valor) => ToDateTimeOrNull(valor) ?? DateTime.MinValue;

        public static DateTime? ToDateTimeOrNull(object valor)
        {
            if (Vazio(valor))
                return null;
            if (valor is DateTime d)
                return d;
            if (valor is DateTimeOffset o)
                return o.DateTime;
            if (DateTime.TryParse(valor.ToString().Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out var data))
                return data;
            if (DateTime.TryParse(valor.ToString().Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                return data;
            return null;
        }

        /// <summary>
        /// Friendly length of the span from <paramref name="inicio"/> to <paramref name="fim"/> ("5 min",
        /// "2 h 10 min", "3 dias"); empty when it is under a minute (or negative).
        /// </summary>
        public static string ToDateTimeDiffAmigavel(DateTime inicio, DateTime fim)
        {
            var dif = fim - inicio;
            if (dif.TotalMinutes < 1)
                return "";
            if (dif.TotalHours < 1)
                return $"{(int)dif.TotalMinutes} min";
            if (dif.TotalDays < 1)
                return dif.Minutes > 0 ? $"{(int)dif.TotalHours} h {dif.Minutes} min" : $"{(int)dif.TotalHours} h";
            var dias = (int)dif.TotalDays;
            return dias == 1 ? "1 dia" : $"{dias} dias";
        }

        /// <summary>
        /// National holidays of Brazil: the fixed ones and those moved by Easter (Carnival Monday and
        /// Tuesday, Good Friday, Corpus Christi).
        /// </summary>
        public static bool IsHoliday(DateTime data)
        {
            var dia = data.Date;
            var fixos = new[] { (1, 1), (4, 21), (5, 1), (9, 7), (10, 12), (11, 2), (11, 15), (12, 25) };
            if (fixos.Any(f => f.Item1 == dia.Month && f.Item2 == dia.Day))
                return true;
            if (dia.Month == 11 && dia.Day == 20 && dia.Year >= 2024)
                return true;

            var pascoa = Pascoa(dia.Year);
            return dia == pascoa.AddDays(-48) || dia == pascoa.AddDays(-47) || dia == pascoa.AddDays(-2) || dia == pascoa.AddDays(60);
        }

        /// <summary>The date itself when it is a work day, else the next day that is not a weekend or holiday.</summary>
        public static DateTime NextWorkDay(DateTime data)
        {
            while (data.DayOfWeek == DayOfWeek.Saturday || data.DayOfWeek == DayOfWeek.Sunday || IsHoliday(data))
                data = data.AddDays(1);
            return data;
        }

        private static DateTime Pascoa(int ano)
        {
            // Anonymous Gregorian algorithm (Meeus/Jones/Butcher).
            int a = ano % 19, b = ano / 100, c = ano % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int mes = (h + l - 7 * m + 114) / 31, dia = ((h + l - 7 * m + 114) % 31) + 1;
            return new DateTime(ano, mes, dia);
        }

        #endregion

        #region Textos

        public static string ToStringOrEmptyString(object valor)
        {
            return IsNull(valor) ? string.Empty : valor.ToString();
        }

        public static string ToStringOrNull(object valor)
        {
            return IsNull(valor) ? null : valor.ToString();
        }

        /// <summary>Cuts the text to at most <paramref name="tamanho"/> characters; null stays null.</summary>
        public static string Truncate(this string valor, int tamanho)
        {
            if (string.IsNullOrEmpty(valor) || valor.Length <= tamanho)
                return valor;
            return valor.Substring(0, tamanho);
        }

        /// <summary>True when the value has at least <paramref name="tamanhoMinimo"/> non-blank characters.</summary>
        public static bool EhValido(object valor, int tamanhoMinimo = 1)
        {
            return !IsNull(valor) && valor.ToString().Trim().Length >= tamanhoMinimo;
        }

        public static string RetornaNumerosApenas(string valor)
        {
            return valor == null ? string.Empty : new string(valor.Where(char.IsDigit).ToArray());
        }

        public static string SelecionarDigitosNumericos(string valor) => RetornaNumerosApenas(valor);

        public static string RemoveDuplicateSpaces(this string valor)
        {
            return valor == null ? null : Regex.Replace(valor, @"\s{2,}", " ");
        }

        /// <summary>Capitalises the first letter of every word and lowers the rest.</summary>
        public static string ToUpperAllFirstChar(string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return valor;
            return Regex.Replace(valor.ToLower(), @"(^|\s)(\p{L})", m => m.Groups[1].Value + m.Groups[2].Value.ToUpper());
        }

        public static string RemoverAcentuacao(string valor) => FormatacaoHelper.RemoverAcentos(valor);

        /// <summary>
        /// Text fit for a Pix field: without accents and keeping only letters, digits, spaces and
        /// the punctuation . , - / :.
        /// </summary>
        public static string FiltrarCaracteresPix(string valor)
        {
            var semAcento = RemoverAcentuacao(valor);
            return semAcento == null ? null : Regex.Replace(semAcento, @"[^A-Za-z0-9 .,\-/:]", "");
        }

        /// <summary>
        /// Replaces typographic quotation marks inside a JSON text: double ones by an escaped ASCII
        /// quote (so the JSON stays valid), single ones by an apostrophe.
        /// </summary>
        public static string ReplaceUnicodeQuotationsInJson(string json)
        {
            if (string.IsNullOrEmpty(json))
                return json;
            return json
                .Replace("\u201C", "\\\"").Replace("\u201D", "\\\"").Replace("\u201E", "\\\"")
                .Replace("\u2018", "'").Replace("\u2019", "'").Replace("\u201A", "'");
        }

        #endregion

        #region Documentos e telefones

        public static bool ValidaCPF(string cpf)
        {
            var numeros = RetornaNumerosApenas(cpf);
            if (numeros.Length != 11 || numeros.Distinct().Count() == 1)
                return false;

            int Digito(int tamanho)
            {
                var soma = 0;
                for (int i = 0; i < tamanho; i++)
                    soma += (numeros[i] - '0') * (tamanho + 1 - i);
                var resto = soma % 11;
                return resto < 2 ? 0 : 11 - resto;
            }

            return Digito(9) == numeros[9] - '0' && Digito(10) == numeros[10] - '0';
        }

        /// <summary>000.000.000-00; text that does not hold 11 digits is returned as it came.</summary>
        public static string FormatarCPF(string cpf)
        {
            var numeros = RetornaNumerosApenas(cpf);
            if (numeros.Length != 11)
                return cpf;
            return Convert.ToUInt64(numeros).ToString(@"000\.000\.000\-00");
        }

        /// <summary>
        /// Brings any writing of a Brazilian phone to one form, "(11) 99999-0000" or "(11) 9999-0000"
        /// (without area code: "99999-0000"), so equal numbers compare equal. Null or blank gives "".
        /// </summary>
        public static string FormatarTelefone(string telefone)
        {
            var numeros = NumerosTelefoneNacional(telefone);
            switch (numeros.Length)
            {
                case 11:
                    return $"({numeros.Substring(0, 2)}) {numeros.Substring(2, 5)}-{numeros.Substring(7)}";
                case 10:
                    return $"({numeros.Substring(0, 2)}) {numeros.Substring(2, 4)}-{numeros.Substring(6)}";
                case 9:
                    return $"{numeros.Substring(0, 5)}-{numeros.Substring(5)}";
                case 8:
                    return $"{numeros.Substring(0, 4)}-{numeros.Substring(4)}";
                default:
                    return numeros;
            }
        }

        /// <summary>
        /// The phone in E.164 ("+5511999990000"). Only the region "BR" is known; for it the country
        /// code 55 is put in front of the national number.
        /// </summary>
        public static string RetornaTelefoneFormatoE164(string telefone, string regiao)
        {
            if (!string.Equals(regiao, "BR", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException($"Região '{regiao}' não suportada.");

            var numeros = NumerosTelefoneNacional(telefone);
            return numeros.Length == 0 ? string.Empty : "+55" + numeros;
        }

        /// <summary>Digits of the national number: without country code 55 and trunk prefix 0.</summary>
        internal static string NumerosTelefoneNacional(string telefone)
        {
            var numeros = RetornaNumerosApenas(telefone);
            if (numeros.Length > 11 && numeros.StartsWith("55"))
                numeros = numeros.Substring(2);
            if (numeros.Length > 10 && numeros.StartsWith("0"))
                numeros = numeros.TrimStart('0');
            return numeros;
        }

        #endregion

        #region Objetos e coleções

        public static void ForEach<T>(this IEnumerable<T> itens, Action<T> acao)
        {
            if (itens == null)
                return;
            foreach (var item in itens)
                acao(item);
        }

        /// <summary>Copies each readable property of the source to the writable property of the same name and type on the destination.</summary>
        public static void CopyProperties(object origem, object destino)
        {
            if (origem == null || destino == null)
                return;

            var destinos = destino.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name);

            foreach (var prop in origem.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || prop.GetIndexParameters().Length > 0)
                    continue;
                if (destinos.TryGetValue(prop.Name, out var alvo) && alvo.PropertyType.IsAssignableFrom(prop.PropertyType))
                    alvo.SetValue(destino, prop.GetValue(origem));
            }
        }

        #endregion
    }
}

using System.Text.RegularExpressions;

namespace CALVONO.Common.Extensions
{
    /// <summary>Extension forms of the Helper/FormatacaoHelper routines that the fiscal code calls on values.</summary>
    public static class FiscalTextoExtensions
    {
        public static decimal Truncar(this decimal self, int casas) => FormatacaoHelper.Truncar(self, casas);

        public static decimal? Truncar(this decimal? self, int casas) => self.HasValue ? FormatacaoHelper.Truncar(self.Value, casas) : null;

        public static decimal? TruncarNullable(this decimal? self, int casas) => self.Truncar(casas);

        /// <summary>Left part up to <paramref name="tamanho"/>; with <paramref name="aparar"/> the text is trimmed first.</summary>
        public static string LadoEsquerdo(this string self, int tamanho, bool aparar)
            => (aparar ? self?.Trim() : self).LadoEsquerdo(tamanho);

        public static bool IsNullOrEmpty(this string self) => string.IsNullOrEmpty(self);

        /// <summary>Drops every character outside printable ASCII (line breaks and tabs kept).</summary>
        public static string RemoverNaoAscii(this string self)
            => self == null ? null : Regex.Replace(self, @"[^\x20-\x7E\r\n\t]", "");

        public static string SelecionarDigitosNumericos(this string self) => Helper.SelecionarDigitosNumericos(self);

        public static bool EhValido(this string self, int tamanhoMinimo = 1) => Helper.EhValido(self, tamanhoMinimo);

        public static string ToStringOrNull(this object self) => Helper.ToStringOrNull(self);

        public static string RemoverAcentuacao(this string self) => Helper.RemoverAcentuacao(self);

        public static long ToInt64(this object self) => Helper.ToInt64OrNull(self) ?? 0L;

        /// <summary>
        /// Text for the fiscal layout: accents removed, line breaks and repeated blanks turned into one
        /// space, the characters the layout reserves ('|', '&lt;', '&gt;', '&amp;', quotes) dropped, and trimmed.
        /// </summary>
        public static string TratarCaracteresEspeciais(this string self)
        {
            if (string.IsNullOrEmpty(self)) return self;
            var texto = FormatacaoHelper.RemoverAcentos(self);
            texto = Regex.Replace(texto, @"[|<>&""']", "");
            texto = Regex.Replace(texto, @"\s+", " ");
            return texto.Trim();
        }
    }
}

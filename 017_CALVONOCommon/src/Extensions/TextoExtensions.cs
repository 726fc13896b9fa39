using System;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class TextoExtensions
    {
        /// <summary>Only the digits of the text ("(11) 9999-0000" gives "1199990000").</summary>
        public static string SelecionarApenasNumeros(this string self) => Helper.RetornaNumerosApenas(self);

        /// <summary>The last <paramref name="tamanho"/> characters of the text (all of it when shorter); null stays null.</summary>
        public static string LadoDireito(this string self, int tamanho)
        {
            if (self == null || self.Length <= tamanho)
                return self;
            return self.Substring(self.Length - tamanho);
        }

        /// <summary>The text's UTF-8 bytes in Base64.</summary>
        public static string Base64Encode(this string self)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(self ?? string.Empty));
        }

        /// <summary>Base64 text back to the UTF-8 text it encodes.</summary>
        public static string Base64Decode(this string self)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(self ?? string.Empty));
        }
    }
}

using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class StringVerificacaoExtensions
    {
        /// <summary>
        /// True when the text has at least one character and every character is a digit 0-9.
        /// </summary>
        public static bool VerificarSomenteNumeros(this string self) =>
            !string.IsNullOrEmpty(self) && self.All(c => c >= '0' && c <= '9');
    }
}

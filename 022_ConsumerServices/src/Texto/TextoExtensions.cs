using System.Collections.Generic;

namespace Consumer.Services.Texto
{
    public static class TextoExtensions
    {
        /// <summary>
        /// The text in consecutive pieces of at most <paramref name="tamanho"/> characters, in order;
        /// an empty or null text gives no piece.
        /// </summary>
        public static IEnumerable<string> Dividir(this string self, int tamanho)
        {
            if (string.IsNullOrEmpty(self))
                yield break;

            for (int i = 0; i < self.Length; i += tamanho)
                yield return self.Substring(i, System.Math.Min(tamanho, self.Length - i));
        }
    }
}

/*
 * Counts consecutive identical readings using ordinal comparison. A different reading restarts the
 * count at one, and blank readings are ignored without touching the count.
 */
using System;

namespace CALVONO.Common
{
    /// <summary>
    /// Confirma uma leitura somente quando a mesma informação é recebida
    /// um número mínimo de vezes seguidas.
    /// </summary>
    public sealed class ConsensoLeitura
    {
        private readonly int leiturasNecessarias;
        private string candidato;
        private int confirmacoes;

        public ConsensoLeitura(int leiturasNecessarias)
        {
            if (leiturasNecessarias < 1)
            {
                throw new ArgumentOutOfRangeException(
                    "leiturasNecessarias",
                    "É necessária ao menos uma leitura."
                );
            }

            this.leiturasNecessarias = leiturasNecessarias;
        }

        public bool Confirmar(string leitura)
        {
            // Null, empty or whitespace input returns false but keeps the candidate and its count,
            // so the sequence A, blank, A still counts two.
            if (string.IsNullOrWhiteSpace(leitura))
            {
                return false;
            }

            if (string.Equals(leitura, candidato, StringComparison.Ordinal))
            {
                confirmacoes++;
            }
            else
            {
                candidato = leitura;
                confirmacoes = 1;
            }

            // The count keeps growing past the threshold. For example, with 3 required, the
            // readings A, A, B, B, B, B return false, false, false, false, true, true.
            return confirmacoes >= leiturasNecessarias;
        }

        public void Reiniciar()
        {
            // After a reset, the next non-blank reading starts a fresh count at one.
            candidato = null;
            confirmacoes = 0;
        }
    }
}

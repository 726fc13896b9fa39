using CALVONO.Common.Extensions;
using System;

namespace Consumer.Common
{
    /// <summary>
    /// Gerador de sequências. Gera um identificador único performático baseado no tempo atual do computador.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Números gerados por SequenceGenerator: Até 9223372036854775807
    /// </para>
    /// </remarks>
    public static class SequenceGenerator
    {
        /// <summary>
        /// Last millisecond handed out and the count used within it; both are shared by all callers
        /// and only touched while holding sync.
        /// </summary>
        private static DateTime moment;
        private static int momentSequence;
        private static readonly object sync = new object();

        /// <summary>
        /// Gera um número sequencial.
        /// </summary>
        /// <returns>Retorna um número sequencial.</returns>
        public static long GenerateLong()
        {
            // The lock keeps two threads from reading the same moment and sequence and returning
            // the same number.
            lock (sync)
            {
                var now = TruncarEmMilissegundos(DateTime.Now);

                // At most 100 numbers (00 to 99) fit in one millisecond; past that, wait for the
                // clock to move on to the next millisecond.
                while (moment == now && momentSequence >= 99)
                {
                    // Solta a Thread atual para que não fique tanto tempo em uso.
                    System.Threading.Thread.Yield();
                    now = TruncarEmMilissegundos(DateTime.Now);
                }

                // If the clock goes back to an earlier millisecond (for example when daylight saving
                // time ends), keep counting from the last moment handed out so no number repeats.
                if (now < moment)
                    now = momentSequence >= 99 ? moment.AddMilliseconds(1) : moment;

                // A new millisecond starts the counter again at zero.
                if (moment != now)
                {
                    moment = now;
                    momentSequence = 0;
                }
                else
                {
                    momentSequence++;
                }

                // Example: 2024-01-02 03:04:05.678 with sequence 7 gives "20240102030405678"
                // followed by "07", which is 2024010203040567807. That is 19 digits and still
                // below long.MaxValue.
                var timeStr = now.ToString("yyyyMMddHHmmssfff");
                var sequenceStr = momentSequence.PreencherComZerosEsquerda(2);

                return Convert.ToInt64(timeStr + sequenceStr);
            }
        }

        /// <summary>
        /// Gera o <see cref="DateTime"/> apenas até a parte dos milissegundos, eliminando a variação em nanossegundos.
        /// </summary>
        /// <param name="valor">Data e hora inicial para ser truncada em milissegundos.</param>
        /// <returns>Retorna os dados truncados em milissegundos.</returns>
        private static DateTime TruncarEmMilissegundos(DateTime valor) => new DateTime(valor.Ticks - (valor.Ticks % TimeSpan.TicksPerMillisecond));
    }
}

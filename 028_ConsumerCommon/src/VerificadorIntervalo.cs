using System;

namespace Consumer.Common
{
    /// <summary>
    /// Faz a manipulação de controle de intervalo de datas, semelhante a um cronometro.
    /// </summary>
    public class VerificadorIntervalo
    {
        /// <summary>
        /// Optional default interval; the parameterless Verificar throws if it was not set in the
        /// constructor.
        /// </summary>
        private TimeSpan? _intervalo;

        public DateTime? UltimaAtualizacao { get; private set; }

        public VerificadorIntervalo()
        {
            // Adicionando para ficar mais claro a aplicação
        }

        public VerificadorIntervalo(TimeSpan intervalo)
        {
            _intervalo = intervalo;
        }

        /// <summary>
        /// Atualiza a data e hora atual para realizar a contagem da partir daquele momento.
        /// </summary>
        public void Atualizar()
        {
            UltimaAtualizacao = DateTime.Now;
        }

        /// <summary>
        /// Zera a contagem do período de atualização.
        /// </summary>
        public void Reiniciar()
        {
            UltimaAtualizacao = null;
        }

        /// <summary>
        /// Verifica se o intervalo foi satisfeito com base no utilitário utilizado.
        /// </summary>
        /// <param name="periodo">Intervalo informado.</param>
        /// <returns>Retorna se o intervalo informado já passou.</returns>
        private bool VerificarInternal(TimeSpan periodo)
        {
            // With no recorded update, an interval counts as already passed, so the first check is
            // always true.
            var passouIntervalo = false;

            if (!UltimaAtualizacao.HasValue)
            {
                return true;
            }

            // Uses local time, so clock or daylight-saving changes can shorten or lengthen the
            // wait.
            if ((DateTime.Now - UltimaAtualizacao.Value) >= periodo)
            {
                passouIntervalo = true;
            }

            return passouIntervalo;
        }

        public bool Verificar()
        {
            if (!_intervalo.HasValue)
                throw new ArgumentNullException("O intervalo deve ser especificado no contrutor.");

            return this.VerificarInternal(_intervalo.Value);
        }

        public bool Verificar(TimeSpan periodo)
        {
            return this.VerificarInternal(periodo);
        }
    }
}

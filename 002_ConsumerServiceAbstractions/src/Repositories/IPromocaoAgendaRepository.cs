using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PROMOCAOAGENDA keyed by int; diaSemana is passed as an int, and conflict
    /// checks return the codes of the conflicting promotions.
    /// </summary>
    public interface IPromocaoAgendaRepository : ICrudRepository<PROMOCAOAGENDA, int>
    {
        /// <summary>
        /// Listar os agendamentos de uma promoção
        /// </summary>
        /// <param name="codPromocao">Código da promoção</param>
        IEnumerable<PROMOCAOAGENDA> Listar(int codPromocao);

        /// <summary>
        /// Localizar um agendamento da promoção por dia da semana
        /// </summary>
        /// <param name="codPromocao">Código da promoção</param>
        /// <param name="diaSemana">Dia do agendamento para consulta</param>
        PROMOCAOAGENDA SelecionarPorDia(int codPromocao, int diaSemana);

        /// <summary>
        /// Informar se o período desejado está em conflito com outra promoção
        /// </summary>
        /// <param name="codPromocao">Código da promoção</param>
        /// <param name="diaSemana">Dia do agendamento para consulta</param>
        /// <param name="horaInicial">Hora inicial do agendamento</param>
        /// <param name="horaFinal">Hora final do agendamento</param>
        IEnumerable<int> SelecionarConflitos(int codPromocao, int diaSemana, TimeSpan horaInicial, TimeSpan horaFinal);
    }
}

using System;

namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    /// <summary>
    /// A proposed schedule slot of a promotion: day of week and time range.
    /// </summary>
    public class ValidacaoAgendaOpcoes
    {
        public int DiaSemana { get; set; }
        public TimeSpan HoraInicial { get; set; }
        public TimeSpan HoraFinal { get; set; }
    }
}

/*
 * Same members and types as AgendaDto, so the two map onto each other by name.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Geral.AgendaModels
{
    public class AgendaModel
    {
        public DateTime? AlteradoEm { get; set; }
        public short Codigo { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public DateTime InseridoEm { get; set; }
        public string Nome { get; set; }
    }
}

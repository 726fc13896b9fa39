/*
 * Plain data summary of one queue: its name, first and last insertion times, and three integer
 * counts filled by callers.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd
{
    public class ResumoFila
    {
        public string Fila { get; set; }
        public DateTime PrimeiraInsercao { get; set; }
        public int QtdExpirada { get; set; }
        public int QtdRetiradaExcedente { get; set; }
        public int Quantidade { get; set; }
        public DateTime UltimaInsercao { get; set; }
    }
}

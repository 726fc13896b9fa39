/*
 * One timeline event: what happened, when, and who did it, plus up to three label and value text
 * pairs, filled by column name from a query.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Geral.Models
{
    public class LinhaDoTempo
    {
        public string Evento { get; set; }
        public DateTime DataEvento { get; set; }
        public string Colaborador { get; set; }
        public string Detalhe1 { get; set; }
        public string Detalhe1Desc { get; set; }
        public string Detalhe2 { get; set; }
        public string Detalhe2Desc { get; set; }
        public string Detalhe3 { get; set; }
        public string Detalhe3Desc { get; set; }
    }
}

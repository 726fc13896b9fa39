/*
 * The three ListaIdentificadorNota collections start empty, and so does the public Mensagens
 * field. Callers can therefore add entries without null checks.
 */
using Consumer.CommonObjects.Responses;
using System.Collections.Generic;

namespace Consumer.Services.Fiscal
{
    public class ResultadoProcessamentoNota
    {
        public bool NenhumItemEncontrado { get; set; }
        public ListaIdentificadorNota NotasImportadas { get; set; } = new ListaIdentificadorNota();
        public ListaIdentificadorNota NotasAtualizadas { get; set; } = new ListaIdentificadorNota();
        public ListaIdentificadorNota NotasIgnoradas { get; set; } = new ListaIdentificadorNota();
        public List<string> Mensagens = new List<string>();
    }
}

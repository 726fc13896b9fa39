/*
 * Question as saved: code, description, short minimum and maximum answer counts, and decimal
 * minimum and maximum item quantities.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaCadastroDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public short QtdRespostasMin { get; set; }
        public short QtdRespostasMax { get; set; }
        public decimal QtdItensMin { get; set; }
        public decimal QtdItensMax { get; set; }
    }
}

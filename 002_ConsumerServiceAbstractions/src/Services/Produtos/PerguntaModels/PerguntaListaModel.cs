/*
 * Question list row with an optional type code and its options summarized in one string.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaListaModel
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int? CodigoTipo { get; set; }
        public string Opcoes { get; set; }
    }
}

/*
 * Link between a product detail and a question, with its own code and a short sort order.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class AssistenteModel
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public int CodigoPergunta { get; set; }
        public short Ordem { get; set; }
    }
}

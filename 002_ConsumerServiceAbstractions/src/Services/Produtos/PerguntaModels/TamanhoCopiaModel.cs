/*
 * Size in a question copy: the product detail code, the size name and an availability flag.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class TamanhoCopiaModel
    {
        public int CodigoProdutoDetalhe { get; set; }
        public string Tamanho { get; set; }
        public bool Disponivel { get; set; }
    }
}

/*
 * Wizard link seen from the product side: the wizard code, the product detail code and the product
 * name.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class VinculoPerguntaModel
    {
        public int CodigoWizard { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeProduto { get; set; }
    }
}

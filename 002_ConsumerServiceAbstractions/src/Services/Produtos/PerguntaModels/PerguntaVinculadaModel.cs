/*
 * Question linked to a product detail through a wizard code, with its order, description, optional
 * type code and options string.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaVinculadaModel
    {
        public int CodigoProdutoDetalhe { get; set; }
        public int CodigoWizard { get; set; }
        public int CodigoPergunta { get; set; }
        public short Ordem { get; set; }
        public string Descricao { get; set; }
        public int? CodigoTipo { get; set; }
        public string Opcoes { get; set; }
    }
}

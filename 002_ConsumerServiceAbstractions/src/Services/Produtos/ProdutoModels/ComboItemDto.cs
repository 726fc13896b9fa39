/*
 * One slot of a combo, pointing at a product detail, with a required flag, a GUID code and an
 * Excluido deletion flag.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ComboItemDto
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string Nome { get; set; }
        public bool Obrigatorio { get; set; }
        public string CodigoGuid { get; set; }
        public bool Excluido { get; set; }
    }
}

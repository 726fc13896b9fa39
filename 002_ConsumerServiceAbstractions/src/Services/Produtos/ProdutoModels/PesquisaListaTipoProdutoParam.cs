/*
 * Filter for listing products: sales platform, active-only flag and the product types to include.
 */
using System.Collections.Generic;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class PesquisaListaTipoProdutoParam
    {
        public PlataformaVendaProdutos Plataforma { get; set; }
        public bool SomenteAtivos { get; set; }
        public List<ProdutoTipos> Tipos { get; set; }
    }
}

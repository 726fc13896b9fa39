/*
 * Product search input: the text content, the sales platform and a flag for the primary filter
 * only.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class PesquisaProdutoParam
    {
        public bool ApenasFiltroPrimario { get; set; }
        public string Conteudo { get; set; }
        public PlataformaVendaProdutos Plataforma { get; set; }
    }
}

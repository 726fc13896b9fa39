/*
 * Size listing filter. Its only constructor takes the sales platform, while the size code is an
 * optional property set afterwards.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class PesquisaProdutoTamanhoParam
    {
        public PesquisaProdutoTamanhoParam(PlataformaVendaProdutos plataforma)
        {
            Plataforma = plataforma;
        }

        public int? CodigoTamanho { get; set; }
        public PlataformaVendaProdutos Plataforma { get; set; }
    }
}

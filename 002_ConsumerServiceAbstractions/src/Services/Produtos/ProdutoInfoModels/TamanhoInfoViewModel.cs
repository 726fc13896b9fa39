/*
 * Size reference: its code, the custom product it belongs to and its QtdMaximaPartes.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class TamanhoInfoViewModel
    {
        public int Codigo { get; set; }
        public int CodigoProdutoPersonalizado { get; set; }
        public int QtdMaximaPartes { get; set; }
    }
}

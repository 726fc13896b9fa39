/*
 * Product settings: boolean switches, two integers for Kg barcodes (CodigoBarrasKgDigito,
 * CodigoBarrasKgQtdCaracProd) and the category and product ordering as strings. Unset integers
 * read 0 and unset strings read null.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class ProdutoConfig
    {
        public bool AtivaBuscaPersonalizadaProduto { get; set; }
        public bool AtivarCodigoBarrasKg { get; set; }
        public bool AtualizarPrecoCustoProdutoBaseadoFichaTecnica { get; set; }
        public bool CobrarPizzaValorMaior { get; set; }
        public int CodigoBarrasKgDigito { get; set; }
        public int CodigoBarrasKgQtdCaracProd { get; set; }
        public bool ImportarProduto { get; set; }
        public string OrdenacaoCategorias { get; set; }
        public string OrdenacaoProdutos { get; set; }
        public bool PermiteEstoqueNegativoProdutos { get; set; }
        public bool UtilizarCodigoBarrasEAN13 { get; set; }
    }
}

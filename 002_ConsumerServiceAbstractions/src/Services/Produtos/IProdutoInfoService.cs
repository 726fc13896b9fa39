/*
 * Contract for sale-time product lookups: categories, products, sizes, combos, complements,
 * observations and delivery fees. Several listings take a PlataformaVendaProdutos, directly or
 * inside their parameter, to choose the sales platform. Simple pick lists come back as
 * ItemExibicaoInt32 key and description pairs.
 */
using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Product data as shown for sale: categories, sizes, combos, notes and delivery fees.
    /// </summary>
    public interface IProdutoInfoService
    {
        ListResponse<ItemExibicaoInt32> ListarCategoria(string tipo, PlataformaVendaProdutos plataforma);

        /// <summary>
        /// Each ComboItemEstrutura pairs one combo item with its list of options.
        /// </summary>
        ListResponse<ComboItemEstrutura> ListarComboItemEstrutura(int codProdutoDetalhe);

        ListResponse<ProdutoDetalheVendaViewModel> ListarComplementos(int codProdutoDetalhe);

        /// <summary>
        /// Both size listings take a PesquisaProdutoTamanhoParam, whose constructor requires the
        /// platform; one keys on the product code, the other on the customizable product code.
        /// </summary>
        ListResponse<ProdutoTamanhoVendaViewModel> ListarDetalheTamanhoPorProduto(int codProduto, PesquisaProdutoTamanhoParam param);

        ListResponse<ProdutoTamanhoVendaViewModel> ListarDetalheTamanhoPorProdutoPersonalizado(int codProdutoPersonalizado, PesquisaProdutoTamanhoParam param);

        /// <summary>
        /// ListarObservacao has two overloads, one taking a PesquisaObservacaoParam of selected
        /// codes and the other a single category code; ListarObservacaoCategorias takes several
        /// category codes at once.
        /// </summary>
        ListResponse<ItemExibicaoInt32> ListarObservacao(PesquisaObservacaoParam param);

        ListResponse<ItemExibicaoInt32> ListarObservacao(int codCategoria);

        ListResponse<ItemExibicaoInt32> ListarObservacaoCategorias(int[] codCategoriaLista);

        ListResponse<ItemExibicaoInt32> ListarObservacaoProduto(int codProdutoDetalhe);

        ListResponse<ProdutoVendaViewModel> ListarProduto(PlataformaVendaProdutos plataforma, ListagemProdutoParam param);

        ListResponse<TaxaEntregaModel> ListarTaxaEntrega();

        /// <summary>
        /// Callers that pass only the code look the product up by its product code.
        /// </summary>
        SingleResponse<ProdutoDetalheVendaViewModel> ObterProdutoDetalhe(int codigo, OpcoesCodigoProduto opcao = OpcoesCodigoProduto.Produto);

        ListResponse<ProdutoVendaViewModel> PesquisarProdutos(PesquisaProdutoParam param);

        SingleResponse<ProdutoVendaViewModel> Selecionar(int codProduto);

        /// <summary>
        /// Needs both the combo item code and the product detail code to resolve one flattened
        /// ComboItemInfo row.
        /// </summary>
        SingleResponse<ComboItemInfo> SelecionarComboItemInfo(int codComboItem, int codProdutoDetalhe);

        /// <summary>
        /// SelecionarDetalhe finds a product detail either by its own code or by a product code
        /// paired with a size code.
        /// </summary>
        SingleResponse<ProdutoDetalheVendaViewModel> SelecionarDetalhe(int codProdutoDetalhe);

        SingleResponse<ProdutoDetalheVendaViewModel> SelecionarDetalhe(int codProduto, int codTamanho);

        SingleResponse<TamanhoInfoViewModel> SelecionarTamanho(int codTamanho);

        SingleResponse<bool> VerificarPerguntasAtivas(int codProdutoDetalhe);
    }
}

/*
 * Declares the contract for order-item operations, each addressed by integer codes such as
 * codPedido, codPedidoItem or codPagamento. Every member returns one of three wrappers:
 * SingleResponse for one value, ListResponse for a collection, or IExecutionResponse where only
 * the outcome is reported. Callers read results and failures from these wrappers instead of from
 * bare return values or out parameters. The interface holds no shared state and sets no call
 * order; any sequencing between members is up to the implementation.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IItemPedidoService
    {
        SingleResponse<PedidoItemDto> Selecionar(int codPedidoItem);

        SingleResponse<PedidoItemVisaoModel> SelecionarItemVisao(int codPedidoItem);

        ListResponse<PedidoItemVisaoEstrutura> ListarItemVisaoEstrutura(int codPedido, SelecaoEstruturaParam param);

        /// <summary>
        /// The new item is described twice: once by the NovoItemParam and once by the
        /// ItemEstruturaModel. The int in the response is the only value handed back.
        /// </summary>
        SingleResponse<int> Adicionar(int codPedido, NovoItemParam param, ItemEstruturaModel estrutura);

        /// <summary>
        /// Unlike Adicionar, which yields only an int, this returns a whole PedidoItemDto inside
        /// the response.
        /// </summary>
        SingleResponse<PedidoItemDto> Salvar(PedidoItemDto dto);

        IExecutionResponse Excluir(int codPedidoItem, ExclusaoItemParam param);

        IExecutionResponse ExcluirPedido(int codPedido, ExclusaoPedidoParam param);

        /// <summary>
        /// The apenasAtivos flag lets one method serve both a full listing and a filtered listing
        /// of an order's items.
        /// </summary>
        ListResponse<PedidoItemDto> ListarPedido(int codPedido, bool apenasAtivos);

        SingleResponse<ItemEstruturaModel> SelecionarItemEstruturaModel(int codPedidoItem);

        ListResponse<ItemEstruturaModel> ListarItemEstruturaModel(int codPedido, SelecaoEstruturaParam param);

        /// <summary>
        /// The manterValores flag chooses between two kinds of copy. The copy comes back as a new
        /// ItemEstruturaModel in the response.
        /// </summary>
        SingleResponse<ItemEstruturaModel> CopiarItemEstruturaModel(int codPedidoItem, bool manterValores);

        IExecutionResponse ValidarEstrutura(ItemEstruturaModel estrutura, ValidacaoEstruturaParam param);

        IExecutionResponse ValidarItens(int codPedido);

        IExecutionResponse VerificarEdicao(int codPedidoItem);

        SingleResponse<bool> VerificarItemComPagamento(int codPedidoItem);

        IExecutionResponse AdicionarGorjeta(int codPedido);

        IExecutionResponse RemoverGorjeta(int codPedido);

        IExecutionResponse RemoverPagamento(int codPagamento);

        SingleResponse<bool> VerificarItemImpresso(int codPedidoItem);

        ListResponse<int> SelecionarItensPrincipais(int codPedido);

        ListResponse<int> SelecionarItensPrincipaisTotalNulo(int codPedido);

        ListResponse<int> SelecionarItensImpressos(int codPedido);

        SingleResponse<bool> VerificarImpressaoPendente(int codPedido);

        SingleResponse<OperacaoPermitidaItem> VerificarOperacaoPermitida(int codPedidoItem);

        IExecutionResponse TransferirPagamento(TransferenciaPagamentoParam param);

        IExecutionResponse AtribuirItemOrigem(int codPedidoItem, int codItemOrigem);

        IExecutionResponse VincularTransferenciaPedido(int codPedidoOrigem, int codPedidoDestino);

        SingleResponse<ItemFichaImpressa> RetornarQuantidadeItensFichas(int codPedido);

        IExecutionResponse RecalcularItem(int codPedidoItem);

        /// <summary>
        /// Recalculates every item of the order given only its code, with no date limit.
        /// </summary>
        IExecutionResponse RecalcularItens(int codPedido);

        /// <summary>
        /// This overload adds partirDe, a DateTime that bounds which items are recalculated. It
        /// shares its name with the overload above, so callers choose between them by passing the
        /// date or not.
        /// </summary>
        IExecutionResponse RecalcularItens(int codPedido, DateTime partirDe);

        IExecutionResponse RecalcularItensTotalNulo(int codPedido);

        /// <summary>
        /// Takes an ItemEstruturaModel and returns one inside a SingleResponse. The same shape is
        /// used by AtribuirMaiorPrecoTamanho, CalcularValorEstrutura and CriarEstruturaTamanho, so
        /// callers take the result from the response.
        /// </summary>
        SingleResponse<ItemEstruturaModel> AtribuirPrecoEstrutura(ItemEstruturaModel estrutura, ValorEstruturaParam param);

        SingleResponse<ItemEstruturaModel> AtribuirMaiorPrecoTamanho(ItemEstruturaModel estrutura);

        SingleResponse<ItemEstruturaModel> CalcularValorEstrutura(ItemEstruturaModel estrutura);

        /// <summary>
        /// valorTotalItem is a nullable decimal, so implementations must handle a call with no
        /// total.
        /// </summary>
        SingleResponse<NFeItemIcms> RetornarIcmsDesoneradoItem(int codPedido, int codProduto, decimal? valorTotalItem);

        ListResponse<int> ListarItensParaImpressao(int codPedido, ItemPedidoImpressaoParam param);

        /// <summary>
        /// The marcarComoProduzidoEntregue flag extends the marking to a second state beyond
        /// printed.
        /// </summary>
        IExecutionResponse MarcarItemComoImpresso(int codItemPedido, bool marcarComoProduzidoEntregue);

        ListResponse<ItemGrupoModel> CriarFilhosCombo(List<ComboItemInfo> filhos);

        SingleResponse<ItemEstruturaModel> CriarEstruturaTamanho(ItemEstruturaModel estruturaAtual, CriacaoEstruturaTamanhoParam param);

        /// <summary>
        /// The parameter names give the item code to copy from and the code to copy to.
        /// </summary>
        IExecutionResponse CopiarDadosMonitor(int codPedidoItemAntigo, int codPedidoIntNovo);

        SingleResponse<bool> VerificarItemComPagamentoCaixaFechado(int codPedidoItem);

        /// <summary>
        /// Uses a nullable bool, so the response can carry true, false or null.
        /// </summary>
        SingleResponse<bool?> VerificarItensNaoCalculados(int codPedido);

        SingleResponse<bool> ValidarItemPassivelCopia(int codPedidoItem, ValidacaoItemCopiaParam param);

        SingleResponse<ComparacaoResult> CompararItemEditado(int codItemOriginal);

        ListResponse<RespostasEscolhidasEdicao> SelecionarRespostasItemEdicao(int codPedidoItem);

        SingleResponse<ResumoItens> SelecionarResumoItens(int codPedido);

        SingleResponse<decimal> SomarItensPrincipais(int codPedido);

        IExecutionResponse VincularPagamento(int codItem, int codPagamento);

        /// <summary>
        /// Bulk form of VincularPagamento: it takes an array of item codes and links all of them to
        /// one payment code.
        /// </summary>
        IExecutionResponse VincularPagamentoBulk(int[] codigos, int codPagamento);

        ListResponse<ItemCozinhaView> ListarItensPorPedidoView(int codPedido);
        ListResponse<ItemPedidoHistoricoView> ListarResumoHistorico(int codPedido);
    }
}

/*
 * Declares the order hub contract, extending IHubService, across order lookup and lifecycle, item
 * structures, payments and cashback, value summaries, print and integration state, and third-party
 * delivery. Most members key an order by its int codPedido and an item by codPedidoItem, while a
 * few take an order number, a mesa/comanda number or a plain codigo instead. Results come wrapped
 * in SingleResponse, ListResponse or IExecutionResponse, and only the delivery-fee check, delivery
 * release and request, tracking and open-order lookup return a Task. ItemEstruturaModel values
 * returned by SelecionarEstrutura, CriarNovaEstrutura, CriarEstruturaTamanho and
 * CalcularValorEstrutura match what AdicionarItem, AdicionarItens and EditarItem accept.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IVendaHubService : IHubService
    {
        #region Pedido
        SingleResponse<PedidoDto> Selecionar(int codPedido);

        /// <summary>
        /// Looks up by the order's numero rather than codPedido and returns the mobile model, the
        /// same type CriarMobileMemoria yields.
        /// </summary>
        SingleResponse<PedidoMobileModel> SelecionarNumeroAberto(int numero);

        SingleResponse<PedidoVisaoModel> SelecionarVisao(int codPedido);

        ListResponse<PedidoDto> Pesquisar(PesquisaPedidoParam param);

        ListResponse<PedidoListDto> PesquisarAtivos(PesquisaAtivosMesasBalcaoParam param);

        /// <summary>
        /// Takes the same PesquisaPedidoParam as Pesquisar but answers with delivery info records
        /// instead of PedidoDto.
        /// </summary>
        ListResponse<PedidoDeliveryInfo> PesquisarPedidoDelivery(PesquisaPedidoParam param);

        ListResponse<HistoricoPedidoModel> ListarHistoricoPedidos(int codCliente, int qtdExibir);

        /// <summary>
        /// Returns a bare int, while CriarMobileMemoria takes the same NovoPedidoParam but yields a
        /// whole PedidoMobileModel.
        /// </summary>
        SingleResponse<int> Criar(NovoPedidoParam param);

        SingleResponse<PedidoMobileModel> CriarMobileMemoria(NovoPedidoParam param);

        SingleResponse<int> Salvar(SalvarPedidoParam param);

        IExecutionResponse Excluir(int codPedido, ExclusaoPedidoParam param);

        /// <summary>
        /// Returns a bool inside the response, beyond the plain execution result that Excluir
        /// reports.
        /// </summary>
        SingleResponse<bool> ExcluirPedidoSemItens(int codPedido, ExcluirPedidoSemItensParam param);

        /// <summary>
        /// ValidarEdicao, ValidarFinalizacao and ValidarExclusao report only an IExecutionResponse
        /// and are separate calls from Excluir and Finalizar; nothing in these signatures makes the
        /// check run first.
        /// </summary>
        IExecutionResponse ValidarEdicao(int codPedido, ValidacaoEdicaoParam param);

        IExecutionResponse ValidarFinalizacao(int codPedido, ValidacaoFinalizacaoParam param);

        IExecutionResponse ValidarExclusao(int codPedido);

        SingleResponse<FinalizacaoVendaResp> Finalizar(int codPedido, FinalizacaoVendaParam param);

        IExecutionResponse Reabrir(int codPedido, ReabrirVendaParam param);

        SingleResponse<DeliveryInfoModel> SelecionarDeliveryInfo(int codPedido);

        IExecutionResponse VincularColaborador(int codPedido, AtualizacaoColaboradorParam param);

        IExecutionResponse VincularCliente(int codPedido, VincularClienteParam param);

        /// <summary>
        /// Takes no client code, unlike VincularClienteParam in VincularCliente, only the order and
        /// the incluirDelivery flag.
        /// </summary>
        IExecutionResponse DesvincularCliente(int codPedido, bool incluirDelivery);

        IExecutionResponse VincularEnderecoDelivery(int codPedido, int codEndereco);

        IExecutionResponse AtualizarTipoEntrega(int codPedido, EntregaTipos tipo);

        IExecutionResponse AtualizarObservacao(int codPedido, string observacao);

        /// <summary>
        /// Takes a parameter named codigo where AtualizarObservacao takes codPedido.
        /// </summary>
        IExecutionResponse AtualizarObservacaoDelivery(int codigo, string observacao);

        IExecutionResponse AtualizarStatus(int codPedido, AtualizacaoStatusParam param);

        IExecutionResponse AtribuirTag(int codPedido, string tag);

        IExecutionResponse AtualizarTaxaDesconto(int codPedido, AtualizacaoTaxaDescontoParam param);

        /// <summary>
        /// numeroMesa is a nullable short, so null is an accepted argument here.
        /// </summary>
        IExecutionResponse AtualizarMesa(int codPedido, short? numeroMesa);

        /// <summary>
        /// Awaitable, and it takes the address code explicitly beside the order, with
        /// forcarAtualizacao as a separate required flag.
        /// </summary>
        Task<SingleResponse<VerificacaoTaxaModel>> VerificarTaxaEntregaAsync(int codPedido, int codEndereco, bool forcarAtualizacao);

        /// <summary>
        /// codTaxa is nullable, so null is a valid argument, and the answer is a string rather than
        /// a fee amount.
        /// </summary>
        SingleResponse<string> ModificarTaxaEntrega(int codPedido, int? codTaxa);

        SingleResponse<OperacaoPermitidaPedido> VerificarOperacaoPermitida(int codPedido);

        SingleResponse<bool> VerificarAtivo(int codPedido);

        IExecutionResponse RemoverImpressaoMobile(int codPedido);

        IExecutionResponse DefinirStatusFechamento(int codPedido, DefinicaoStatusFechamentoParam param);

        /// <summary>
        /// One int covers both a mesa and a comanda number, the same single-number form
        /// RetornaPedidoEmAberto takes.
        /// </summary>
        SingleResponse<bool> VerificarMesaComandaDisponivel(int mesaComanda);

        ListResponse<int> ProcessarPedidosMobilePorTag(ProcessamentoMobileParam param);

        SingleResponse<bool> VerificarCaixaAbertoPedido(int codPedido);

        SingleResponse<bool> VerificarEntregaPendente(int codPedido);

        IExecutionResponse AtribuirDocumento(int codPedido, DocumentoClienteParam param);

        IExecutionResponse AtualizarGorjeta(int codPedido, RecalculoGorjetaParam param);

        SingleResponse<bool> VerificarNecessidadeColaborador(int codPedido);

        SingleResponse<InfoPedidoNumero> SelecionarNumero(int codPedido);
        #endregion

        #region Item Pedido
        SingleResponse<PedidoItemVisaoModel> SelecionarItemVisao(int codPedidoItem);

        ListResponse<PedidoItemVisaoEstrutura> ListarItemVisaoEstrutura(int codPedido);

        SingleResponse<ItemEstruturaModel> SelecionarEstrutura(int codPedidoItem);

        ListResponse<ItemEstruturaModel> ListarEstrutura(int codPedido);

        SingleResponse<ItemModel> CriarItem(CriarItemParam param);

        SingleResponse<ItemGrupoModel> CriarGrupo(CriarGrupoParam param);

        ListResponse<ItemGrupoModel> CriarFilhosCombo(List<ComboItemInfo> filhos);

        /// <summary>
        /// Takes the current ItemEstruturaModel plus a size param and returns another
        /// ItemEstruturaModel in the response.
        /// </summary>
        SingleResponse<ItemEstruturaModel> CriarEstruturaTamanho(ItemEstruturaModel estruturaAtual, CriacaoEstruturaTamanhoParam param);

        SingleResponse<ItemEstruturaModel> CriarNovaEstrutura(CriarEstruturaItemParam param);

        /// <summary>
        /// Takes one ItemEstruturaModel yet answers with a list of ints, so one call can report
        /// more than one int.
        /// </summary>
        ListResponse<int> AdicionarItem(int codPedido, NovoItemParam param, ItemEstruturaModel estrutura);

        // Utilizado em multi seleção
        ListResponse<int> AdicionarItens(int codPedido, NovoItemParam param, IEnumerable<ItemEstruturaModel> estruturas);

        SingleResponse<int> AlterarQuantidadeItem(int codPedidoItem, VendaAlteracaoQuantidadeItemParam param);

        /// <summary>
        /// The aumentar flag picks the direction of the change; AlterarQuantidadeItem takes the
        /// same param type but answers with a single int instead of an
        /// AlteracaoQuantidadeItemResult.
        /// </summary>
        SingleResponse<AlteracaoQuantidadeItemResult> AlterarQuantidadeItemDelta(int codPedidoItem, bool aumentar, VendaAlteracaoQuantidadeItemParam param);

        ListResponse<int> CopiarItem(int codPedidoItem, CopiarItemParam param);

        /// <summary>
        /// Unlike AdicionarItens it takes an existing codPedidoItem plus a sequence of structures
        /// and returns one int.
        /// </summary>
        SingleResponse<int> EditarItem(int codPedidoItem, VendaEdicaoItemParam param, IEnumerable<ItemEstruturaModel> estruturas);

        IExecutionResponse ExcluirItem(int codPedidoItem, VendaExclusaoItemParam param);

        ListResponse<int> SelecionarCampanhaAtiva();

        ListResponse<int> SelecionarItensImpressos(int codPedido);

        ListResponse<int> SelecionarItensPrincipais(int codPedido);

        ListResponse<int> SelecionarItensPrincipaisTotalNulo(int codPedido);

        SingleResponse<OperacaoPermitidaItem> VerificarOperacaoPermitidaItem(int codPedidoItem);

        /// <summary>
        /// Keys the destination by order number, not codPedido, and its int? result allows a null
        /// value.
        /// </summary>
        SingleResponse<int?> JuntarPedidos(int numeroPedidoDestino, JuncaoParam param);

        SingleResponse<ItemFichaImpressa> RetornarQuantidadeItensFichas(int codPedido);

        /// <summary>
        /// Takes and returns an ItemEstruturaModel, so a structure from CriarNovaEstrutura or
        /// CriarEstruturaTamanho can be passed through it before AdicionarItem.
        /// </summary>
        SingleResponse<ItemEstruturaModel> CalcularValorEstrutura(ItemEstruturaModel estrutura);

        /// <summary>
        /// The bool? result has three states: true, false and null.
        /// </summary>
        SingleResponse<bool?> VerificarCalculoPendente(int codPedido);

        SingleResponse<ComparacaoResult> CompararItemEditado(int codItemOriginal);

        ListResponse<RespostasEscolhidasEdicao> SelecionarRespostasItemEdicao(int codPedidoItem);

        SingleResponse<ResumoItens> SelecionarResumoItens(int codPedido);
        #endregion

        #region Financeiro
        /// <summary>
        /// Two overloads look up by user code or by login string; both return int?, so null is a
        /// possible value.
        /// </summary>
        SingleResponse<int?> VerificarCaixaAberto(int codUsuario);

        SingleResponse<int?> VerificarCaixaAberto(string login);

        SingleResponse<PagamentoDto> AdicionarPagamento(PagamentoDto dto);

        /// <summary>
        /// Takes only the order code, with no payment code or param.
        /// </summary>
        IExecutionResponse ProcessarPosPagamento(int codPedido);

        IExecutionResponse ExcluirPagamento(int codPagamento, ExclusaoPagamentoParam param);

        ListResponse<PagamentoDto> ListarPagamentos(int codPedido, bool apenasAtivos);

        SingleResponse<bool> VerificarPagamento(int codPedido);

        SingleResponse<bool> VerificarPagamentoItem(int codPedidoItem);

        SingleResponse<bool> VerificarPagamentoItemCaixaFechado(int codPedidoItem);

        IExecutionResponse UtilizarCashback(int codPedido, UtilizacaoCashbackParam param);

        IExecutionResponse EstornarCashback(int codPedido, EstornoExtratoParam param);

        /// <summary>
        /// Returns a non-nullable decimal, unlike PermitirPagamento.
        /// </summary>
        SingleResponse<decimal> CalcularTotalPago(int codPedido);

        SingleResponse<ResumoPagamentoInfo> ResumirPagamento(int codPedido);

        /// <summary>
        /// Takes the proposed payment amount and returns a decimal?, so null is a possible answer.
        /// </summary>
        SingleResponse<decimal?> PermitirPagamento(int codPedido, decimal valorPagamento);

        SingleResponse<bool> VerificarPagamentoIntegrado(int codPedido, PagamentoInfoModel info);
        #endregion

        #region Resumo
        SingleResponse<ResumoVendaModel> SelecionarResumoVenda(int codPedido);

        SingleResponse<CarregarVendaModel> CarregarVenda(int codPedido);

        SingleResponse<ResumoValoresModel> SelecionarResumoValores(int codPedido);

        SingleResponse<ResumoImpressao> SelecionarResumoImpressao(int codPedido);

        SingleResponse<bool> VerificarCancelamentoImpressaoItem(int codPedidoItem);

        SingleResponse<bool> VerificarItemImpresso(int codPedidoItem);

        /// <summary>
        /// Keyed by codigo, and datahora is nullable, so null is an accepted schedule value.
        /// </summary>
        IExecutionResponse AtualizarAgendamento(int codigo, DateTime? datahora);

        SingleResponse<InfoResgateModel> VerificarResgateFidelidade(int codPedido);

        SingleResponse<RetornoTransacaoFidelidade> RetornarTransacaoFidelidade(int codPedido);

        IExecutionResponse AtualizarValorItem(int codPedidoItem);

        IExecutionResponse AtualizarValores(int codPedido, AtualizacaoValorParam param);
        #endregion

        #region Integração
        ListResponse<int> ListarAguardandoImpressao();

        /// <summary>
        /// faultItens is a required bool with no default value.
        /// </summary>
        SingleResponse<IntegracaoInfoModel> ObterInfoIntegracao(int codPedido, bool faultItens);

        SingleResponse<IntegracaoEntregaInfoModel> ObterInfoIntegracaoEntrega(int codPedido);

        IExecutionResponse NotificarAlteracao(int codPedido, MensagemNotificacaoParam param);

        IExecutionResponse SolicitarImpressaoConta(int codPedido, bool confirma);

        IExecutionResponse MarcarItensComoImpressos(int codPedido, ItemPedidoImpressaoParam param);
        #endregion

        #region IFood e Tijolinho
        SingleResponse<ResumoCashbackPedido> RetornarUsoCashbackPedido(int codPedido);

        /// <summary>
        /// Two overloads share provider and optional subProvider: one locates by latitude and
        /// longitude as doubles, the other by order code.
        /// </summary>
        Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider,
            double latitude, double longitude);

        Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider,
            int codPedido);

        /// <summary>
        /// Beyond the providers it needs the order codigo, the acting user code, a string cotacaoId
        /// and a FormaPagamentoEntrega, none with defaults.
        /// </summary>
        Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregaDeliveryAsync(
            OrderOriginProvider provider,
            OpenDeliveryOriginProvider? subProvider,
            int codigo,
            int codUsuario,
            string cotacaoId,
            FormaPagamentoEntrega formaPagamento);
        #endregion

        #region Cmd
        /// <summary>
        /// Both codPedido and codItem are nullable, so a caller may pass either or both.
        /// </summary>
        ListResponse<PedidoItemDevolucao> SelecionarItensDevolucao(int? codPedido, int? codItem);

        SingleResponse<PrepararExclusaoItemResult> PrepararExclusaoItem(int codPedidoItem);

        /// <summary>
        /// Takes the fee as a nullable double amount, unlike ModificarTaxaEntrega, which takes a
        /// nullable fee code.
        /// </summary>
        IExecutionResponse AlterarSomenteValorTaxaEntrega(int codPedido, double? valorTaxaEntrega);

        IExecutionResponse CriarMensagensAppEntregador(int codPedido);

        IExecutionResponse CriarMensagemEntregadorAppEntregador(int codPedido, int codColaborador);

        /// <summary>
        /// numeroMesaOuComanda is nullable, and the answer is one Mesas object rather than a list.
        /// </summary>
        SingleResponse<Mesas> ListarMesas(int? numeroMesaOuComanda);

        Task<SingleResponse<RastreamentoPedidoResponseModel>> ObterRastreamentoEntregaAsync(int codigo);

        SingleResponse<bool> VerificarPagamentoOnline(int codPedido);

        SingleResponse<string> ObterMetodoPagamentoOpenDelivery(int codPedido);

        /// <summary>
        /// Awaitable, keyed by a mesa/comanda number, with an int? result that allows null.
        /// </summary>
        Task<SingleResponse<int?>> RetornaPedidoEmAberto(int mesaComanda);
        #endregion
    }
}

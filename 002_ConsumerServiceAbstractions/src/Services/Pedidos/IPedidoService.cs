/*
 * Declares the contract for order-level operations, keyed mostly by the integer codPedido. It
 * covers lookup and search, creation and saving, discounts and fees, validation, finalization and
 * reopening, and tags, passwords, tables and deferred payments. Results come wrapped in
 * SingleResponse, ListResponse or IExecutionResponse. Validation and verification members return
 * only an outcome, which lets callers check an order before changing it through the action
 * members. Only RetornaPedidoEmAberto is asynchronous.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using CALVONO.Common;
using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IPedidoService
    {
        SingleResponse<PedidoDto> Selecionar(int codPedido);
        SingleResponse<PedidoMobileModel> SelecionarNumeroAberto(int numero);
        SingleResponse<PedidoVisaoModel> SelecionarVisao(int codPedido);
        SingleResponse<PedidoOrigens> SelecionarOrigemPedido(int codPedido);
        SingleResponse<PedidoResumoModel> SelecionarResumo(int codPedido);
        SingleResponse<PedidoVisaoResumoModel> SelecionarVisaoEResumo(int codPedido);
        SingleResponse<PedidosTipo> SelecionarTipo(int codPedido);
        ListResponse<PedidoDto> Pesquisar(PesquisaPedidoParam param);
        ListResponse<PedidoListDto> PesquisarAtivos(PesquisaAtivosMesasBalcaoParam param);
        ListResponse<PedidoDeliveryInfo> PesquisarDeliveryInfo(PesquisaPedidoParam param);
        ListResponse<PedidoHistoricoInfo> PesquisarHistorico(PesquisaPedidoHistoricoParam param);
        ListResponse<HistoricoPedidoModel> ListarHistorico(int codCliente, ListagemHistoricoParam param);
        ListResponse<PedidoHistoricoClienteModel> ListarHistoricoCliente(int codCliente);
        /// <summary>
        /// Returns only the new order's int code, while CriarMobile returns a whole
        /// PedidoMobileModel from the same NovoPedidoParam.
        /// </summary>
        SingleResponse<int> Criar(NovoPedidoParam param);
        SingleResponse<PedidoMobileModel> CriarMobile(NovoPedidoParam param);
        SingleResponse<int> Salvar(PedidoDto dto);
        IExecutionResponse Excluir(int codPedido, ExclusaoPedidoParam param);
        SingleResponse<ValolesVendaModel> SelecionarValores(int codPedido);
        SingleResponse<int> ContarPedidoMes(int ano, int mes);
        IExecutionResponse AtualizarSomaItens(int codPedido);
        /// <summary>
        /// Discount and service fee take a PercentualValor, whereas the delivery fee in
        /// AplicarTaxaEntrega takes a nullable double.
        /// </summary>
        IExecutionResponse AplicarDesconto(int codPedido, PercentualValor percValor);
        IExecutionResponse ModificarDesconto(int codPedido, ModificacaoDescontoParam param);
        IExecutionResponse AplicarTaxaServico(int codPedido, PercentualValor percValor);
        IExecutionResponse CalcularTaxaDesconto(int codPedido);
        IExecutionResponse AtualizarValores(int codPedido);
        IExecutionResponse ValidarEdicao(int codPedido, ValidarEdicaoPedidoParam param);
        IExecutionResponse ValidarFinalizacao(int codPedido);
        IExecutionResponse ValidarExclusao(int codPedido);
        IExecutionResponse ValidarReabertura(int codPedido);
        IExecutionResponse VerificarEdicao(int codPedido, VerificacaoEdicaoParam param);
        IExecutionResponse VerificarStatusDelivery(int codPedido);
        IExecutionResponse Finalizar(int codPedido, FinalizacaoPedidoParam param);
        IExecutionResponse Reabrir(int codPedido);
        IExecutionResponse AlterarCliente(int codPedido, AtualizacaoClienteParam param);
        IExecutionResponse AlterarColaborador(int codPedido, AtualizacaoColaboradorParam param);
        IExecutionResponse AlterarObservacao(int codPedido, string observacao);
        IExecutionResponse AtribuirFiado(int codPedido, int codigoContato);
        IExecutionResponse AtribuirTag(int codPedido, string tag);
        IExecutionResponse AtualizarTagMobileNovoItem(int codPedido);
        IExecutionResponse AtualizarTagMobileProcessado(int codPedido);
        SingleResponse<OperacaoPermitidaPedido> VerificarOperacaoPermitida(int codPedido);
        SingleResponse<bool> VerificarAtivo(int codPedido);
        SingleResponse<PedidoStatusOperacao> SelecionarStatusOperacao(int codPedido);
        ListResponse<PedidoAbertoView> ListarAbertos();
        IExecutionResponse DefinirStatusFechamento(int codPedido, DefinicaoStatusFechamentoParam param);
        IExecutionResponse SolicitarImpressaoConta(int codPedido, string opcao);
        ListResponse<CardapioPedidoModel> PrepararCardapio();
        ListResponse<int> ListarAguardandoImpressao();
        /// <summary>
        /// This overload takes only the order code. The next one also takes a DocumentoClienteParam
        /// to supply the document.
        /// </summary>
        IExecutionResponse AtribuirDocumento(int codPedido);
        IExecutionResponse AtribuirDocumento(int codPedido, DocumentoClienteParam param);
        SingleResponse<bool> VerificarModuloSenha(PedidosTipo tipo);
        SingleResponse<bool> VerificarSenha(int codPedido);
        /// <summary>
        /// Takes no arguments and yields an int. AtribuirSenha works on a given order code instead.
        /// </summary>
        SingleResponse<int> GerarSenha();
        IExecutionResponse AtribuirSenha(int codPedido);
        SingleResponse<bool> VerificarOrigemFechamento(int codPedido, OrigemOperacao origem);
        /// <summary>
        /// Uses a nullable bool, so the response can carry true, false or null.
        /// </summary>
        SingleResponse<bool?> VerificarProcessamentoPendente(int codPedido);
        SingleResponse<bool> VerificarMesaComandaDisponivel(int mesaComanda);
        SingleResponse<bool> VerificarPrimeiroPedido(int codigoCliente);
        ListResponse<PedidoJsonInfo> SelecionarPedidosRemoverJson(PesquisaPedidoJsonParam param);
        IExecutionResponse LimparJson(PedidoJsonInfo pedido);
        IExecutionResponse RemoverImpressaoMobile(int codPedido);
        /// <summary>
        /// valorTaxaEntrega is nullable, so implementations must handle a call with no fee value.
        /// </summary>
        IExecutionResponse AplicarTaxaEntrega(int codPedido, double? valorTaxaEntrega);
        IExecutionResponse AlterarQuantidadePessoas(int codPedido, int qtd);

        ListResponse<PedidoFiadoModel> ListarFiado();
        SingleResponse<string> SelecionarFiado(int codPedido);
        IExecutionResponse RegistrarPagamentoFiado(PagamentoFiadoParam param);

        /// <summary>
        /// The argument is a nullable int, so a call may pass a table or comanda number or null.
        /// </summary>
        SingleResponse<Mesas> ListarMesas(int? numeroMesaOuComanda);
        /// <summary>
        /// Asynchronous, and its int? result can be null. The response may therefore hold no order
        /// code, so callers must check for null before use.
        /// </summary>
        Task<SingleResponse<int?>> RetornaPedidoEmAberto(int mesaComanda);

        ListResponse<PedidoCrmModel> PesquisarInfoCrm(PesquisaCrmParam param);
        /// <summary>
        /// The result type is qualified with Repositories.PedidoModels, which keeps it apart from
        /// the types in the imported Services namespaces.
        /// </summary>
        SingleResponse<Repositories.PedidoModels.InfoPedidoNumero> SelecionarNumero(int codPedido);

        /// <summary>
        /// numeroMesa is a nullable short, so null is an accepted argument. SelecionarComandas
        /// below takes a non-nullable short.
        /// </summary>
        IExecutionResponse AtualizarMesa(int codPedido, short? numeroMesa);
        ListResponse<ComandaInfo> SelecionarComandas(short numeroMesa);
    }
}

/*
 * Permission codes, stored as their numbers, for the features a user may be granted. The final
 * block gives second names to six existing values, so each alias compares equal to its original
 * and adds no new code.
 */
using CALVONO.Common;
using System.ComponentModel;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum Permissoes
    {
        /// <summary>
        /// NaoSetada is 0, which is also the default of any uninitialised Permissoes value.
        /// </summary>
        NaoSetada = 0,
        AbrirFecharCaixa = 1,
        HistoricoCaixa = 2,
        MesasComandas = 3,
        PedidosDelivery = 4,
        PedidosCaixa = 5,
        Produto = 6,
        Cliente = 7,
        RelMaisVendidos = 8,
        HistoricoPedido = 9,
        AbrirTelaPagamento = 10,
        /// <summary>
        /// No member takes the value 11, so a stored 11 casts to an unnamed value.
        /// </summary>
        AplicarDesconto = 12,
        CategoriaContas = 13,
        Fornecedores = 14,
        ContasPagar = 15,
        ContaCorrente = 16,
        MeuNegocio = 17,
        ResumoFinanceiro = 18,
        RelFaturamento = 19,
        Backup = 20,
        RankingColaboradores = 21,
        ExcluirItemPedido = 22,
        AlterarItemPedido = 23,
        Log = 24,
        PedidoSenha = 25,
        EntradaSaidaCaixa = 26,
        ReimpressaoCozinha = 27,
        ExcluirPedido = 28,
        ReabrirPedido = 29,
        AbrirFecharCaixaRestrito = 30,
        ExcluirRecebimentos = 31,
        ExibirAlterarClientesExcluidos = 32,
        VisualizarSaldoCaixaRestrito = 33,
        PermiteAlterarVoltarEstoqueAoExcluirItens = 34,
        Promocoes = 35,
        ContasReceber = 36,
        FinanceiroFormasPagamento = 37,
        AppDeliveryConfig = 38,
        HistoricoItensPedido = 39,
        ComandaMobileLancarPagamento = 40,
        ComandaMobileFinalizarPedido = 41,
        Fidelidade = 42,
        MapaClientes = 43,
        Connect = 44,
        FidelidadeReprocessar = 45,
        /// <summary>
        /// This is the only member with a Description attribute, so code that reads descriptions
        /// finds none on the other members.
        /// </summary>
        [Description("Apps > Pedidos Online > MeldaNia App e Site (publicar cardápio)")]
        PublicacaoMeldaNia = 46,
        ReimpressaoFichas = 47,
        FecharCaixaDivergente = 48,
        AlterarStatusDelivery = 49,
        PermiteTransferirItens = 50,
        DesmarcarImpressaoCancelamento = 51,
        GerenciadorNotaFiscal = 52,
        AcessarComandaMobile = 53,
        AcessarMonitorPreparo = 54,
        AcessarSmartDelivery = 55,
        CupomDesconto = 56,
        HistoricoCaixaVisualizarTodos = 57,
        AlterarItemPedidoMenosValor = 58,
        AvaliacoesClientes = 59,
        MensagensViaPush = 60,
        PedidosAgendados = 61,
        SemPagamentoSobDemanda = 62,
        MeuDelivery = 63,

        // Other names the callers use for the same stored values.
        Caixa = AbrirFecharCaixa,
        /// <summary>
        /// Storing MistoCaixa saves 30, which reads back equal to AbrirFecharCaixaRestrito. With
        /// two names on one value, Enum.ToString may show either name.
        /// </summary>
        MistoCaixa = AbrirFecharCaixaRestrito,
        AdminCaixa = FecharCaixaDivergente,
        PermitirFechamentoPedido = ComandaMobileFinalizarPedido,
        OperarModuloFiscal = GerenciadorNotaFiscal,
        Smartdelivery_PDV = AcessarSmartDelivery,
    }
}

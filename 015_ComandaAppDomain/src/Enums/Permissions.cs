namespace ComandaApp.Domain.Enums;

/// <summary>
/// Members take implicit sequential values, except AplicarDesconto, which is pinned to 12, so no
/// member has the value 11. Inserting or reordering a member above another shifts that member's
/// numeric value. Append new members at the end or give them explicit values.
/// </summary>
public enum Permissions
{
    /// <summary>
    /// Permissão não setada
    /// </summary>
    NaoSetada,
    // Tela > Abrir e fechar o caixa - Permissão3002
    AbrirFecharCaixa,

    // Tela > Histórico Caixa - Permissão3003
    HistoricoCaixa,

    // Tela > Mesas e Comandas - Permissão3004
    MesasComandas,

    // Tela > Pedidos > Delivery - Permissão3005
    PedidosDelivery,

    // Tela > Pedidos > Balcão - Permissão3006
    PedidosCaixa,

    // Tela > Produtos - Permissão3009
    Produto,

    // Tela > Contatos - Permissão3012
    Cliente,

    // Tela > Relatorios > Produtos mais vendidos- Permissão3028
    RelMaisVendidos,

    // Tela > Pedidos > botão histórico do pedido - Permissão3032
    HistoricoPedido,

    // Tela > Pedidos > botão atribuir pagamento - Permissão3036
    AbrirTelaPagamento,

    // Tela > Pedidos > observações > botão desconto - Permissão3040
    AplicarDesconto = 12,

    // Tela > configuração > categoria de despesa - Permissão3042
    CategoriaContas,

    // Tela > Fornecedores - Permissão3043
    Fornecedores,

    // Tela Financeiro > Categoria de contas a pagar | receber - Permissão3044
    ContasPagar,

    // Tela > Financeiro > Conta corrente - Permissão3045
    ContaCorrente,


    // Tela > Meu Negócio - Permissão3041
    MeuNegocio,

    // Tela > Resumo financeiro - Permissão3056
    ResumoFinanceiro,

    // Tela > Relatórios > Faturamento - Permissão3057
    RelFaturamento,

    // Tela > Fazer Backup - Permissão3059
    Backup,

    // Tela > Relatórios > Ranking de colaboradores - Permissão3062
    RankingColaboradores,

    // Tela > Pedidos > exlcuir item - Permissão3063
    ExcluirItemPedido,

    // Tela > Tela de pedido > alterar item - 3064
    AlterarItemPedido,

    // Tela > Log - Permissão3068
    Log,

    // Menu de pedido > Senha - Permissão3069
    PedidoSenha,

    // PopUp Entradas e Saidas - Permissão3074
    EntradaSaidaCaixa,

    //Tela > Pedidos > popup Cozinha > botão reimpressao
    ReimpressaoCozinha,


    // Tela > Pedidos > botão excluir - Permissão3077
    ExcluirPedido,

    // Tela > Pedidos > botao Reabrir o Pedido(Comanda) - Permissão3080
    ReabrirPedido,

    // Tela > Abrir e fechar o caixa - restringe a ver apenas o caixa que abriu. Caso contrário vê todos. - Permissão3084
    AbrirFecharCaixaRestrito,

    /// <summary>
    /// Its value follows implicitly from AbrirFecharCaixaRestrito, so moving either member
    /// renumbers the other.
    /// </summary>
    ExcluirRecebimentos,

    // Tela > Contatos - exibe campo botão Excluído ao localizar cliente.
    ExibirAlterarClientesExcluidos,

    // Tela > Abrir e fechar o caixa - oculta o saldo de caixa para operador e mostra somente no fechamento.
    VisualizarSaldoCaixaRestrito,

    // Tela > Pedidos > exlcuir item - libera marcação da checkbox impressão Entrada estoque.
    PermiteAlterarVoltarEstoqueAoExcluirItens,

    // Promoções  > listar e incluir promoções
    Promocoes,

    // Tela > Financeiro > Contas a receber
    ContasReceber,

    // Tela > Financeiro > Formas de Pagamento
    FinanceiroFormasPagamento,

    // Tela Delivery > Configurações
    AppDeliveryConfig,

    //Vendedor não tem acesso ao Histórico de itens do pedido.
    HistoricoItensPedido,

    //Desativar o botão de pc.
    ComandaMobileLancarPagamento,
   
    //finaliza pedido no device
    ComandaMobileFinalizarPedido,

    // Fidelidade
    Fidelidade,

    // Mapa de Clientes
    MapaClientes,

    // Tela Delivery > Configurações
    Connect,

    // Fidelidade - Reprocessar pontos de fidelidade
    FidelidadeReprocessar ,

    // Tela Delivery > Configurações
    PublicacaoMeldaNia ,

    // Tela Delivery > Reimpressão de fichas
    ReimpressaoFichas ,

    /// <summary>
    /// Like every member after AplicarDesconto, its value is counted on from 12 in declaration
    /// order.
    /// </summary>
    FecharCaixaDivergente ,

    // Alterar status do pedido  delivery para Pronto entregue finalizado cancelado
    AlterarStatusDelivery ,

    //Permite transferir itens da comanda de origem para destino
    PermiteTransferirItens ,
    /// <summary>
    /// A blank line separates it from the comment above, but it has no comment of its own. Its
    /// value is still the next number in sequence.
    /// </summary>
    DesmarcarImpressaoCancelamento ,
    // Tela Delivery > Configurações NFC
    GerenciadorNotaFiscal,

    /// <summary>
    /// These three members share the same implicit numbering, so any member placed between them
    /// renumbers the ones below it.
    /// </summary>
    AcessarComandaMobile,
    AcessarMonitorPreparo,
    AcessarSmartDelivery,

    // Cupom de Desconto (Permissão: 14002)
    CupomDesconto,

    // Caixa - Permissão Visualizar Todos os Caixas
    HistoricoCaixaVisualizarTodos,

    // Alterar Preço de Item no Pedido (apenas para valores menores)
    AlterarItemPedidoMenosValor,

    // Permissão para acessar avaliações de clientes
    AvaliacoesClientes,

    // Criar mensagens para campanhas via push
    MensagensViaPush,


    // Ver pedidos agendados/programados,
    PedidosAgendados
}

/*
 * Empties the database one table at a time. GetCommands builds an ordered list of SQL commands
 * from the ClearDbQuery factory methods, and Clear runs them one after another through the
 * inherited ExecutarUpdateInterno on the connection given to the constructor. The list order is
 * the execution order, so tables listed earlier are emptied before tables listed later. A database
 * error stops the run at the failing command. If a logger is present, that command's SQL text and
 * the exception are logged. The exception is then rethrown, and the remaining commands never
 * execute.
 */
using Consumer.Abstractions.Data.Sql;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.Command;
using System.Collections.Generic;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd;

/// <summary>
/// Contem todos os comandos sql para limpar todas as tabelas do banco.
/// </summary>
public class ClearCmdRepository : CmdRepositoryModel, IClearCmdRepository
{
    /// <summary>
    /// The connection goes straight to the CmdRepositoryModel base. This class adds no fields, so
    /// Clear depends only on that connection and the base helpers.
    /// </summary>
    public ClearCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Creates a new list on every call. Each ClearDbQuery method yields a collection that is added
    /// with AddRange, so one table can contribute several commands and an empty collection adds
    /// none. The order of these calls is exactly the order in which Clear executes the commands.
    /// </summary>
    private IEnumerable<ISqlCmd> GetCommands()
    {
        var listQueries = new List<ISqlCmd>();
        // The local configuration, service and queue tables come first in the list, followed by
        // the history and log tables.
        listQueries.AddRange(ClearDbQuery.CreateLimparConfigLocal());
        listQueries.AddRange(ClearDbQuery.CreateLimparFdbService());
        listQueries.AddRange(ClearDbQuery.CreateLimparFilaMensagem());
        listQueries.AddRange(ClearDbQuery.CreateLimparFilaSincronizacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoAtualizacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoBackup());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoChamada());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoPush());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoRestauracao());
        listQueries.AddRange(ClearDbQuery.CreateLimparHistoricoSms());
        listQueries.AddRange(ClearDbQuery.CreateLimparLog());
        listQueries.AddRange(ClearDbQuery.CreateLimparLogAlteracao());
        listQueries.AddRange(ClearDbQuery.CreateLimparMesaComandaBloqueada());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfeSerie());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfSerie());
        listQueries.AddRange(ClearDbQuery.CreateLimparSerieEstacaoNfce());
        listQueries.AddRange(ClearDbQuery.CreateLimparSincronizacaoBackup());
        listQueries.AddRange(ClearDbQuery.CreateLimparSituacaoBackup());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoSenha());
        // SolicNfInfoHist is emptied before SolicNfInfo. The same history-first pairing appears
        // again below for SolicEmiCupomFiscal and NfeSolicitacao.
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicNfInfoHist());
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicNfInfo());
        listQueries.AddRange(ClearDbQuery.CreateLimparNFInutilizada());
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicEmiCupomFiscalHist());
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicEmiCupomFiscal());
        listQueries.AddRange(ClearDbQuery.CreateLimparEventoNfce());
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicPagamentoFiscal());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfce());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfeSolicitacaoHistorico());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfeSolicitacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfe());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfReferencia());
        // The per-item tax tables (Cofins, Icms, Pis, Is, IbsCbs) run before NfItem. NfItem,
        // NfPagamento and the NfInfo subtables then run before NfInfo, so moving NfInfo earlier
        // would make it run while rows in those tables still remain.
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItemCofins());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItemIcms());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItemPis());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItemIs());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItemIbsCbs());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfItem());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfPagamento());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfInfoIntermed());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfInfoDestinatario());
        listQueries.AddRange(ClearDbQuery.CreateLimparNfInfo());
        // The campaign item, extract and contact tables come before Campanha, and the CrmCampanha
        // subtables come before CrmCampanha and CrmCliente.
        listQueries.AddRange(ClearDbQuery.CreateLimparCampanhaItemCompra());
        listQueries.AddRange(ClearDbQuery.CreateLimparCampanhaItemTroca());
        listQueries.AddRange(ClearDbQuery.CreateLimparCampanhaExtrato());
        listQueries.AddRange(ClearDbQuery.CreateLimparCampanhaContato());
        listQueries.AddRange(ClearDbQuery.CreateLimparCrmCampanhaCliente());
        listQueries.AddRange(ClearDbQuery.CreateLimparCrmCampanhaEnvio());
        listQueries.AddRange(ClearDbQuery.CreateLimparCrmCampanha());
        listQueries.AddRange(ClearDbQuery.CreateLimparCrmCliente());
        listQueries.AddRange(ClearDbQuery.CreateLimparCampanha());
        listQueries.AddRange(ClearDbQuery.CreateLimparComboItemOpcao());
        listQueries.AddRange(ClearDbQuery.CreateLimparComboItem());
        listQueries.AddRange(ClearDbQuery.CreateLimparEstoqueMovimentacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparEstoque());
        listQueries.AddRange(ClearDbQuery.CreateLimparMeldaNiaPedido());
        listQueries.AddRange(ClearDbQuery.CreateLimparIfoodPedidoEvento());
        listQueries.AddRange(ClearDbQuery.CreateLimparIfoodPedidoItem());
        listQueries.AddRange(ClearDbQuery.CreateLimparIfoodPedido());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegrationCancellation());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegrationEvents());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegrationJson());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegrationLocalLink());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderShipping());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegrationFaultItem());
        listQueries.AddRange(ClearDbQuery.CreateLimparOrderIntegration());
        listQueries.AddRange(ClearDbQuery.CreateLimparPagamentoParcial());
        listQueries.AddRange(ClearDbQuery.CreateLimparPagamentoPrevisto());
        listQueries.AddRange(ClearDbQuery.CreateLimparPagamentoContaCorrente());
        listQueries.AddRange(ClearDbQuery.CreateLimparSolicitacaoPagamento());
        listQueries.AddRange(ClearDbQuery.CreateLimparTefTranPayGo());
        listQueries.AddRange(ClearDbQuery.CreateLimparCaixaOperacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparCaixa());
        listQueries.AddRange(ClearDbQuery.CreateLimparContaPagar());
        listQueries.AddRange(ClearDbQuery.CreateLimparContaBancaria());
        listQueries.AddRange(ClearDbQuery.CreateLimparFornecedor());
        // Every ItemPedido subtable runs before ItemPedido. ItemPedido, Delivery and the Pedido
        // subtables all run before Pedido itself.
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedidoFiscal());
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedidoFicha());
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedidoPromocao());
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedidoTransf());
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedidoWizardOpcao());
        listQueries.AddRange(ClearDbQuery.CreateLimparItemPedido());
        listQueries.AddRange(ClearDbQuery.CreateLimparDelivery());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoCardapio());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoGrupoEntrega());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoImpressao());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoMesa());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedidoUtm());
        listQueries.AddRange(ClearDbQuery.CreateLimparPedido());
        // Promocao and Cupom are each emptied after their agenda and product-detail tables.
        listQueries.AddRange(ClearDbQuery.CreateLimparPromocaoAgenda());
        listQueries.AddRange(ClearDbQuery.CreateLimparPromocaoProdutoDetalhe());
        listQueries.AddRange(ClearDbQuery.CreateLimparPromocao());
        listQueries.AddRange(ClearDbQuery.CreateLimparCupomAgenda());
        listQueries.AddRange(ClearDbQuery.CreateLimparCupomProdutoDetalhe());
        listQueries.AddRange(ClearDbQuery.CreateLimparCupom());
        listQueries.AddRange(ClearDbQuery.CreateLimparFormaPagamentoPrazo());
        listQueries.AddRange(ClearDbQuery.CreateLimparGrupoEntrega());
        listQueries.AddRange(ClearDbQuery.CreateLimparPos());
        // Endereco, ContatoTag, ClienteIntegracao and ContatoConsolidado come before Cliente, and
        // Tag comes after ContatoTag.
        listQueries.AddRange(ClearDbQuery.CreateLimparEndereco());
        listQueries.AddRange(ClearDbQuery.CreateLimparContatoTag());
        listQueries.AddRange(ClearDbQuery.CreateLimparClienteIntegracao());
        listQueries.AddRange(ClearDbQuery.CreateLimparContatoConsolidado());
        listQueries.AddRange(ClearDbQuery.CreateLimparCliente());
        listQueries.AddRange(ClearDbQuery.CreateLimparTag());
        listQueries.AddRange(ClearDbQuery.CreateLimparTaxaEntregaCep());
        listQueries.AddRange(ClearDbQuery.CreateLimparTaxaEntregaPoligono());
        listQueries.AddRange(ClearDbQuery.CreateLimparTaxaEntrega());
        listQueries.AddRange(ClearDbQuery.CreateLimparWizardOpcao());
        listQueries.AddRange(ClearDbQuery.CreateLimparWizard());
        listQueries.AddRange(ClearDbQuery.CreateLimparWizardPergunta());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoDetalheWizard());
        // The product subtables run before Produto, and the Etiqueta subtables run before
        // Etiqueta, keeping the detail-before-header order used above.
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoFicha());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoNfReclas());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoPreco());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoTamanhos());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoComplementoEtiqueta());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoDetalheComplemento());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoDetalhe());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoTamanho());
        listQueries.AddRange(ClearDbQuery.CreateLimparProdutoPersonalizado());
        listQueries.AddRange(ClearDbQuery.CreateLimparProduto());
        listQueries.AddRange(ClearDbQuery.CreateLimparEtiquetaComplemento());
        listQueries.AddRange(ClearDbQuery.CreateLimparEtiquetaObservacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparEtiqueta());
        listQueries.AddRange(ClearDbQuery.CreateLimparComplemento());
        listQueries.AddRange(ClearDbQuery.CreateLimparConfigIcms());
        listQueries.AddRange(ClearDbQuery.CreateLimparCozinha());
        listQueries.AddRange(ClearDbQuery.CreateLimparObservacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparDeliveryHubConfig());
        listQueries.AddRange(ClearDbQuery.CreateLimparConfigEstacao());
        listQueries.AddRange(ClearDbQuery.CreateLimparTefConfig());
        listQueries.AddRange(ClearDbQuery.CreateLimparNotificacaoLeitura());
        listQueries.AddRange(ClearDbQuery.CreateLimparNotificacao());
        // Estacao runs last, after ConfigEstacao, TefConfig, SerieEstacaoNfce and the notification
        // tables.
        listQueries.AddRange(ClearDbQuery.CreateLimparEstacao());
        // The list is built completely before Clear runs anything. If a factory method throws, the
        // clear stops before any SQL executes.
        return listQueries;
    }

    /// <summary>
    /// Executes the commands strictly in list order, one at a time, on the connection held by the
    /// base class. This method starts no transaction of its own.
    /// </summary>
    public void Clear()
    {
        foreach (var cmd in GetCommands())
        {
            // Only DbException is caught here. Any other exception leaves the loop without the
            // logging below.
            try
            {
                // The count returned here is discarded, so an already empty table is not treated
                // as an error.
                ExecutarUpdateInterno(cmd);
            }
            catch (System.Data.Common.DbException ex)
            {
                // The failing statement's SQL text is logged before the exception, so the log
                // shows which command broke. With no logger set, both calls are skipped, but the
                // rethrow still happens.
                Logger?.WriteInfo(cmd.SqlText);
                Logger?.WriteException(ex);
                // A bare throw keeps the original stack trace and ends the loop, so no command
                // after the failing one runs.
                throw;
            }
        }
    }
}

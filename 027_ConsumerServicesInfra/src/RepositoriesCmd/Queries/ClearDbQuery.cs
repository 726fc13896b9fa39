/*
 * Builds the delete statements that empty the operational tables, but does not run them. A private
 * helper turns a list of table names into one unconditional "delete from" command per name, in the
 * order given, and each public factory names one table or a small group. Only the contacts factory
 * writes its own statement, because it needs a condition. Each call returns a new list, and no
 * factory calls another, so the order in which the groups are emptied is set entirely by whoever
 * executes the commands.
 */
using System.Collections.Generic;
using Consumer.Abstractions.Data.Sql;
using CALVONO.Common.Data.Command.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    /// <summary>
    /// The statements that empty the database's tables, one factory per table group (children of
    /// a group first). They take no values, so they carry no parameters. Users, their access
    /// rights and contacts, and the configuration rows (CONFIG, CONFIGURACAO…) stay.
    /// </summary>
    internal static class ClearDbQuery
    {
        /// <summary>
        /// Each statement has no WHERE clause, so every row of the table goes. The names are joined
        /// to the SQL text exactly as written, and the result keeps the argument order: ("A", "B")
        /// gives "delete from A" followed by "delete from B".
        /// </summary>
        private static IEnumerable<ISqlCmd> Apagar(params string[] tabelas)
        {
            var lista = new List<ISqlCmd>();
            // Passing no names gives an empty list, not null.
            foreach (var tabela in tabelas)
                lista.Add(new SqlCmd("delete from " + tabela));
            // The list is built before it is returned, so enumerating it twice yields the same
            // command objects rather than new ones.
            return lista;
        }

        /// <summary>
        /// A single-table factory yields a list holding one command. Swapping or adding arguments
        /// in any factory changes the statements and their order.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparConfigLocal() => Apagar("CONFIGLOCAL");
        public static IEnumerable<ISqlCmd> CreateLimparFdbService() => Apagar("FDBSERVICE");
        public static IEnumerable<ISqlCmd> CreateLimparFilaMensagem() => Apagar("FILAMENSAGEM");
        public static IEnumerable<ISqlCmd> CreateLimparFilaSincronizacao() => Apagar("FILASINCRONIZACAO");
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoAtualizacao() => Apagar("HISTORICOATUALIZACAO");
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoBackup() => Apagar("HISTORICOBACKUP");
        /// <summary>
        /// The table is HISTORICOCHAMADAS, in the plural, while the method name is singular, so
        /// search by the string when tracing a table.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoChamada() => Apagar("HISTORICOCHAMADAS");
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoPush() => Apagar("HISTORICOPUSH");
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoRestauracao() => Apagar("HISTORICORESTAURACAO");
        public static IEnumerable<ISqlCmd> CreateLimparHistoricoSms() => Apagar("HISTORICOSMS");
        public static IEnumerable<ISqlCmd> CreateLimparLog() => Apagar("LOG");
        public static IEnumerable<ISqlCmd> CreateLimparLogAlteracao() => Apagar("LOGALTERACAO");
        public static IEnumerable<ISqlCmd> CreateLimparMesaComandaBloqueada() => Apagar("MESACOMANDABLOQUEADA");
        public static IEnumerable<ISqlCmd> CreateLimparNfeSerie() => Apagar("NFESERIE");
        public static IEnumerable<ISqlCmd> CreateLimparNfSerie() => Apagar("NFSERIE");
        /// <summary>
        /// The table name, SERIEPORESTACAONFCE, differs from the method name.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparSerieEstacaoNfce() => Apagar("SERIEPORESTACAONFCE");
        public static IEnumerable<ISqlCmd> CreateLimparSincronizacaoBackup() => Apagar("SINCRONIZACAOBACKUP");
        public static IEnumerable<ISqlCmd> CreateLimparSituacaoBackup() => Apagar("SITUACAOBACKUP");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoSenha() => Apagar("PEDIDOSENHA");
        public static IEnumerable<ISqlCmd> CreateLimparSolicNfInfoHist() => Apagar("SOLICNFINFOHIST");
        public static IEnumerable<ISqlCmd> CreateLimparSolicNfInfo() => Apagar("SOLICNFINFO");
        /// <summary>
        /// Two statements: NFINUTILIZADA is emptied first and NFCEINUTILIZADA second.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparNFInutilizada() => Apagar("NFINUTILIZADA", "NFCEINUTILIZADA");
        public static IEnumerable<ISqlCmd> CreateLimparSolicEmiCupomFiscalHist() => Apagar("SOLICEMICUPOMFISCALHIST");
        public static IEnumerable<ISqlCmd> CreateLimparSolicEmiCupomFiscal() => Apagar("SOLICEMICUPOMFISCAL");
        public static IEnumerable<ISqlCmd> CreateLimparEventoNfce() => Apagar("EVENTONFCE");
        public static IEnumerable<ISqlCmd> CreateLimparSolicPagamentoFiscal() => Apagar("SOLICPAGAMENTOFISCAL");
        public static IEnumerable<ISqlCmd> CreateLimparNfce() => Apagar("NFCE");
        public static IEnumerable<ISqlCmd> CreateLimparNfeSolicitacaoHistorico() => Apagar("NFESOLICITACAOHISTORICO");
        public static IEnumerable<ISqlCmd> CreateLimparNfeSolicitacao() => Apagar("NFESOLICITACAO");
        public static IEnumerable<ISqlCmd> CreateLimparNfe() => Apagar("NFE");
        public static IEnumerable<ISqlCmd> CreateLimparNfReferencia() => Apagar("NFREFERENCIA");
        /// <summary>
        /// The per-tax item tables (COFINS, ICMS, PIS, IS, IBSCBS) are separate factories.
        /// CreateLimparNfItem issues only "delete from NFITEM" and nothing for these tables.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparNfItemCofins() => Apagar("NFITEMCOFINS");
        public static IEnumerable<ISqlCmd> CreateLimparNfItemIcms() => Apagar("NFITEMICMS");
        public static IEnumerable<ISqlCmd> CreateLimparNfItemPis() => Apagar("NFITEMPIS");
        public static IEnumerable<ISqlCmd> CreateLimparNfItemIs() => Apagar("NFITEMIS");
        public static IEnumerable<ISqlCmd> CreateLimparNfItemIbsCbs() => Apagar("NFITEMIBSCBS");
        public static IEnumerable<ISqlCmd> CreateLimparNfItem() => Apagar("NFITEM");
        public static IEnumerable<ISqlCmd> CreateLimparNfPagamento() => Apagar("NFPAGAMENTO");
        public static IEnumerable<ISqlCmd> CreateLimparNfInfoIntermed() => Apagar("NFINFOINTERMED");
        /// <summary>
        /// The table is NFINFODEST, shorter than the method name.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparNfInfoDestinatario() => Apagar("NFINFODEST");
        public static IEnumerable<ISqlCmd> CreateLimparNfInfo() => Apagar("NFINFO");
        public static IEnumerable<ISqlCmd> CreateLimparCampanhaItemCompra() => Apagar("CAMPANHAITENSCOMPRA");
        public static IEnumerable<ISqlCmd> CreateLimparCampanhaItemTroca() => Apagar("CAMPANHAITENSTROCA");
        public static IEnumerable<ISqlCmd> CreateLimparCampanhaExtrato() => Apagar("CAMPANHAEXTRATO");
        public static IEnumerable<ISqlCmd> CreateLimparCampanhaContato() => Apagar("CAMPANHACONTATO");
        public static IEnumerable<ISqlCmd> CreateLimparCrmCampanhaCliente() => Apagar("CRMCAMPANHACLIENTE");
        public static IEnumerable<ISqlCmd> CreateLimparCrmCampanhaEnvio() => Apagar("CRMCAMPANHAENVIO");
        /// <summary>
        /// Two statements: CRMCAMPANHAIMAGEM is emptied before CRMCAMPANHA.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparCrmCampanha() => Apagar("CRMCAMPANHAIMAGEM", "CRMCAMPANHA");
        public static IEnumerable<ISqlCmd> CreateLimparCrmCliente() => Apagar("CRMCLIENTE");
        public static IEnumerable<ISqlCmd> CreateLimparCampanha() => Apagar("CAMPANHA");
        public static IEnumerable<ISqlCmd> CreateLimparComboItemOpcao() => Apagar("COMBOITEMOPCAO");
        public static IEnumerable<ISqlCmd> CreateLimparComboItem() => Apagar("COMBOITEM");
        public static IEnumerable<ISqlCmd> CreateLimparEstoqueMovimentacao() => Apagar("ESTOQUEMOVIMENTACAO");
        public static IEnumerable<ISqlCmd> CreateLimparEstoque() => Apagar("ESTOQUE");
        public static IEnumerable<ISqlCmd> CreateLimparMeldaNiaPedido() => Apagar("MELDANIAPEDIDO");
        public static IEnumerable<ISqlCmd> CreateLimparIfoodPedidoEvento() => Apagar("IFOODPEDIDOEVENTO");
        public static IEnumerable<ISqlCmd> CreateLimparIfoodPedidoItem() => Apagar("IFOODPEDIDOITENS");
        public static IEnumerable<ISqlCmd> CreateLimparIfoodPedido() => Apagar("IFOODPEDIDO");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegrationCancellation() => Apagar("ORDERINTEGRATIONCANCELLATION");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegrationEvents() => Apagar("ORDERINTEGRATIONEVENTS");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegrationJson() => Apagar("ORDERINTEGRATIONJSON");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegrationLocalLink() => Apagar("ORDERINTEGRATIONLOCALLINK");
        public static IEnumerable<ISqlCmd> CreateLimparOrderShipping() => Apagar("ORDERSHIPPING");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegrationFaultItem() => Apagar("ORDERINTEGRATIONFAULTITEMS");
        public static IEnumerable<ISqlCmd> CreateLimparOrderIntegration() => Apagar("ORDERINTEGRATION");
        public static IEnumerable<ISqlCmd> CreateLimparPagamentoParcial() => Apagar("PAGAMENTOPARCIAL");
        public static IEnumerable<ISqlCmd> CreateLimparPagamentoPrevisto() => Apagar("PAGAMENTOSPREVISTOS");
        /// <summary>
        /// Despite the method name, two tables are emptied: CONTACORRENTE first, then PAGAMENTOS,
        /// in one list.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparPagamentoContaCorrente() => Apagar("CONTACORRENTE", "PAGAMENTOS");
        public static IEnumerable<ISqlCmd> CreateLimparSolicitacaoPagamento() => Apagar("SOLICITACAOPAGAMENTO");
        public static IEnumerable<ISqlCmd> CreateLimparTefTranPayGo() => Apagar("TEFTRANPAYGO");
        public static IEnumerable<ISqlCmd> CreateLimparCaixaOperacao() => Apagar("CAIXAOPERACAO");
        public static IEnumerable<ISqlCmd> CreateLimparCaixa() => Apagar("CAIXA");
        public static IEnumerable<ISqlCmd> CreateLimparContaPagar() => Apagar("CONTASPAGAR");
        public static IEnumerable<ISqlCmd> CreateLimparContaBancaria() => Apagar("CONTASBANCARIAS");
        public static IEnumerable<ISqlCmd> CreateLimparFornecedor() => Apagar("FORNECEDORES");
        /// <summary>
        /// Three statements in fixed order: ITEMPEDIDOFISCALIBSCBS, then ITEMPEDIDOFISCALIS, and
        /// ITEMPEDIDOFISCAL last.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparItemPedidoFiscal() => Apagar("ITEMPEDIDOFISCALIBSCBS", "ITEMPEDIDOFISCALIS", "ITEMPEDIDOFISCAL");
        public static IEnumerable<ISqlCmd> CreateLimparItemPedidoFicha() => Apagar("ITEMPEDIDOFICHA");
        public static IEnumerable<ISqlCmd> CreateLimparItemPedidoPromocao() => Apagar("ITEMPEDIDOPROMOCAO");
        public static IEnumerable<ISqlCmd> CreateLimparItemPedidoTransf() => Apagar("ITEMPEDIDOTRANSF");
        public static IEnumerable<ISqlCmd> CreateLimparItemPedidoWizardOpcao() => Apagar("ITEMPEDIDOWIZARDOPCAO");
        /// <summary>
        /// The table is ITENSPEDIDO, not a singular form of the method name.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparItemPedido() => Apagar("ITENSPEDIDO");
        public static IEnumerable<ISqlCmd> CreateLimparDelivery() => Apagar("DELIVERY");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoCardapio() => Apagar("PEDIDOCARDAPIO");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoGrupoEntrega() => Apagar("PEDIDOGRUPOENTREGA");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoImpressao() => Apagar("PEDIDOIMPRESSAO");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoMesa() => Apagar("PEDIDOMESAS");
        public static IEnumerable<ISqlCmd> CreateLimparPedidoUtm() => Apagar("PEDIDOUTM");
        /// <summary>
        /// Only PEDIDOS is emptied here. DELIVERY, PEDIDOCARDAPIO, PEDIDOMESAS and the other order
        /// tables each have their own factory.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparPedido() => Apagar("PEDIDOS");
        public static IEnumerable<ISqlCmd> CreateLimparPromocaoAgenda() => Apagar("PROMOCAOAGENDA");
        public static IEnumerable<ISqlCmd> CreateLimparPromocaoProdutoDetalhe() => Apagar("PROMOCAOPRODUTODETALHE");
        public static IEnumerable<ISqlCmd> CreateLimparPromocao() => Apagar("PROMOCAO");
        public static IEnumerable<ISqlCmd> CreateLimparCupomAgenda() => Apagar("CUPOMAGENDA");
        public static IEnumerable<ISqlCmd> CreateLimparCupomProdutoDetalhe() => Apagar("CUPOMPRODUTODETALHE");
        public static IEnumerable<ISqlCmd> CreateLimparCupom() => Apagar("CUPOM");
        public static IEnumerable<ISqlCmd> CreateLimparFormaPagamentoPrazo() => Apagar("FORMAPAGAMENTOPRAZO");
        public static IEnumerable<ISqlCmd> CreateLimparGrupoEntrega() => Apagar("GRUPOENTREGA");
        public static IEnumerable<ISqlCmd> CreateLimparPos() => Apagar("POS");
        public static IEnumerable<ISqlCmd> CreateLimparEndereco() => Apagar("ENDERECO");
        public static IEnumerable<ISqlCmd> CreateLimparContatoTag() => Apagar("CONTATOTAG");
        public static IEnumerable<ISqlCmd> CreateLimparClienteIntegracao() => Apagar("CLIENTEINTEGRACAO");
        public static IEnumerable<ISqlCmd> CreateLimparContatoConsolidado() => Apagar("CONTATOCONSOLIDADO");
        /// <summary>Every contact but those of the users (USUARIOS.CODIGOCONTATO), who must still log in.</summary>
        public static IEnumerable<ISqlCmd> CreateLimparCliente()
        {
            // Written out instead of going through Apagar because it needs a correlated condition:
            // a contact row is deleted when no USUARIOS row has a CODIGOCONTATO equal to its
            // CODIGO. With contacts 1, 2 and 3 and one user pointing at 2, contacts 1 and 3 go. A
            // user whose CODIGOCONTATO is null protects no contact, because null never equals a
            // CODIGO.
            return new List<ISqlCmd>
            {
                new SqlCmd("delete from CONTATOS c where not exists (select 1 from USUARIOS u where u.CODIGOCONTATO = c.CODIGO)"),
            };
        }

        /// <summary>
        /// TAG is separate from CONTATOTAG, which CreateLimparContatoTag empties.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparTag() => Apagar("TAG");
        public static IEnumerable<ISqlCmd> CreateLimparTaxaEntregaCep() => Apagar("TAXAENTREGACEP");
        public static IEnumerable<ISqlCmd> CreateLimparTaxaEntregaPoligono() => Apagar("TAXAENTREGAPOLIGONO");
        public static IEnumerable<ISqlCmd> CreateLimparTaxaEntrega() => Apagar("TAXAENTREGA");
        /// <summary>
        /// The three wizard tables are separate factories, declared in the order WIZARDOPCOES,
        /// WIZARD, WIZARDPERGUNTAS.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparWizardOpcao() => Apagar("WIZARDOPCOES");
        public static IEnumerable<ISqlCmd> CreateLimparWizard() => Apagar("WIZARD");
        public static IEnumerable<ISqlCmd> CreateLimparWizardPergunta() => Apagar("WIZARDPERGUNTAS");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoDetalheWizard() => Apagar("PRODUTODETALHEWIZARD");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoFicha() => Apagar("PRODUTOFICHA");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoNfReclas() => Apagar("PRODUTONFRECLAS");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoPreco() => Apagar("PRODUTOSPRECOS");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoTamanhos() => Apagar("PRODUTOSTAMANHOS");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoComplementoEtiqueta() => Apagar("PRODUTOCOMPLEMENTOETIQUETA");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoDetalheComplemento() => Apagar("PRODUTODETALHECOMPLEMENTO");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoDetalhe() => Apagar("PRODUTODETALHE");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoTamanho() => Apagar("PRODUTOTAMANHO");
        public static IEnumerable<ISqlCmd> CreateLimparProdutoPersonalizado() => Apagar("PRODUTOPERSONALIZADO");
        /// <summary>
        /// Two statements: PRODUTOSOPCOES is emptied before PRODUTOS.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparProduto() => Apagar("PRODUTOSOPCOES", "PRODUTOS");
        public static IEnumerable<ISqlCmd> CreateLimparEtiquetaComplemento() => Apagar("ETIQUETASCOMPLEMENTOS");
        public static IEnumerable<ISqlCmd> CreateLimparEtiquetaObservacao() => Apagar("ETIQUETASOBSERVACOES");
        public static IEnumerable<ISqlCmd> CreateLimparEtiqueta() => Apagar("ETIQUETAS");
        public static IEnumerable<ISqlCmd> CreateLimparComplemento() => Apagar("COMPLEMENTOS");
        public static IEnumerable<ISqlCmd> CreateLimparConfigIcms() => Apagar("CONFIGICMS");
        public static IEnumerable<ISqlCmd> CreateLimparCozinha() => Apagar("COZINHAS");
        public static IEnumerable<ISqlCmd> CreateLimparObservacao() => Apagar("OBSERVACOES");
        public static IEnumerable<ISqlCmd> CreateLimparDeliveryHubConfig() => Apagar("DELIVERYHUBCONFIG");
        public static IEnumerable<ISqlCmd> CreateLimparConfigEstacao() => Apagar("CONFIGESTACAO");
        /// <summary>
        /// Two statements: TEFCONFIGESTACAO is emptied before TEFCONFIG.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparTefConfig() => Apagar("TEFCONFIGESTACAO", "TEFCONFIG");
        public static IEnumerable<ISqlCmd> CreateLimparNotificacaoLeitura() => Apagar("NOTIFICACAOLEITURA");
        public static IEnumerable<ISqlCmd> CreateLimparNotificacao() => Apagar("NOTIFICACAO");
        /// <summary>
        /// ESTACAO is the last factory declared. CONFIGESTACAO and TEFCONFIGESTACAO are emptied by
        /// the factories above it, not by this one.
        /// </summary>
        public static IEnumerable<ISqlCmd> CreateLimparEstacao() => Apagar("ESTACAO");
    }
}

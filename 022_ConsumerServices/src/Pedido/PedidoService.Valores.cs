/*
 * Computes and stores an order's money totals: item sums, service charge, discount, and the
 * amounts paid and still due. TotalizarItensInternal sums the live item rows and
 * SelecionarTaxasDescontosInternal reads the rates stored on the order.
 * CalcularTaxasDescontosInternal combines the two into service and discount amounts.
 * CalcularTotaisPedido and AtualizarTaxasDescontos write results back through the shared Db
 * context, while the other public methods only read. Each public method catches exceptions and
 * returns them inside a response object instead of throwing.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.Resources.Services;
using Consumer.Services.Config;
using Consumer.Services.Geral;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Services.Pedido;
using Consumer.Services;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// Tip item settings read by TotalizarItensInternal with no null check, so this field must
        /// be assigned before any totalization runs.
        /// </summary>
        private GorjetaViewModel gorjetaConfig;
        private DbService srvDb;
        private ConfigNFCeService srvConfigNfce;
        /// <summary>
        /// Supplies the IVA configuration whose Ativo flag decides whether CalcularTotaisPedido
        /// recalculates IVA.
        /// </summary>
        private ConfiguracaoService srvConfiguracao;
        private FilaMensagem.FilaMensagemService srvFila;
        private Contato.ContatoService srvContato;
        /// <summary>
        /// Runs the IVA recalculation after CalcularTotaisPedido has saved the new totals.
        /// </summary>
        private Fiscal.CalculadoraFiscalService srvCalculaduraFiscal;
        private LogGeralService srvLogGeral;

        /// <summary>
        /// Reads the discount, service and delivery values stored on a non-deleted order. Null
        /// totals become 0, while null percentages are left unset on the result, so callers can
        /// tell "no percentage" from "zero".
        /// </summary>
        private TaxaDesconto SelecionarTaxasDescontosInternal(int codPedido)
        {
            var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codPedido && r.DATADELETE == null).FirstOrDefault();
            var retorno = new TaxaDesconto()
            {
                Codigo = pedido.CODIGO,
                TotalDesconto = pedido.TOTALDESCONTO.GetValueOrDefault(),
                TotalServico = pedido.TOTALSERVICO.GetValueOrDefault(),
                ValorEntrega = pedido.VALORENTREGA
            };

            if (pedido.PERCENTUALDESCONTO.HasValue)
                retorno.PercentualDesconto = pedido.PERCENTUALDESCONTO.Value;

            if (pedido.PERCENTUALTAXASERVICO.HasValue)
                retorno.PercentualTaxaServico = pedido.PERCENTUALTAXASERVICO.Value;

            return retorno;
        }

        /// <summary>
        /// Sums the non-deleted items of an order into several totals. Every item counts in
        /// ValorTotalItensIncuindoGorjeta, but only non-tip items count in the NaoGorjeta totals.
        /// Only items not exempt from the service charge feed the service base.
        /// </summary>
        private TotalizacaoItens TotalizarItensInternal(int codPedido)
        {
            var retorno = new TotalizacaoItens();

            var q = Db.ITENSPEDIDO.AsNoTracking().Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null);

            // Projects only the needed columns, including the parent item's exemption flag, and
            // materializes them before the loop runs.
            foreach (var item in q.Select(i => new
            {
                ValorItem = i.VALORITEM,
                Quantidade = i.QUANTIDADE,
                ValorUnitario = i.VALORUNITARIO,
                IcmsDesonDescNf = i.ICMSDESONDESCNF,
                ValorIcmsDeson = i.VALORICMSDESON,
                TipoItem = i.CODIGOITEMPEDIDOTIPO,
                IsentoTaxaServico = i.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO,
                CodigoProduto = i.PRODUTODETALHE.CODIGOPRODUTO,
                IsentoPaiTaxaServico = i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO
            }).ToList())
            {
                // A stored VALORITEM wins. Otherwise quantity times the truncated unit price is
                // truncated again: quantity 3 at 2.5 gives 7.5 before the final TruncarValor.
                var valorItem = item.ValorItem ?? (item.Quantidade.GetValueOrDefault() * item.ValorUnitario.GetValueOrDefault().TruncarValor()).TruncarValor();

                retorno.ValorTotalItensIncuindoGorjeta += valorItem;

                // When the desonerated ICMS is flagged as a discount on the invoice, it is
                // subtracted from the NaoGorjeta "DescIcmsDesonNF" total and added to the deson
                // total, whether or not the item is a tip item.
                if ((item.IcmsDesonDescNf ?? 0) == 1)
                {
                    retorno.ValorTotalItensNaoGorjetaDescIcmsDesonNF -= (item.ValorIcmsDeson ?? 0);
                    retorno.ValorTotalIcmsDeson += (item.ValorIcmsDeson ?? 0);
                }

                var calcularTaxaServico = false;
                // Complements and combo items follow the exemption of their parent item as well as
                // their own. A non-exempt complement under an exempt parent stays out of the
                // service base.
                if (item.IsentoTaxaServico == CommonObjects.OpcoesSN.Nao)
                {
                    if (item.TipoItem == (int)PedidoItemTipos.Complemento
                        || item.TipoItem == (int)PedidoItemTipos.ItemCombo)
                    {
                        if (item.IsentoPaiTaxaServico == CommonObjects.OpcoesSN.Nao)
                            calcularTaxaServico = true;
                    }
                    else
                        calcularTaxaServico = true;
                }

                if (calcularTaxaServico)
                {
                    // The service base is built before the tip check, so a non-exempt tip product
                    // still adds to the service base.
                    retorno.ValorBaseCalculoServico += valorItem;
                    retorno.ValorBaseCalculoServicoDescIcmsDesonNF += valorItem;

                    if ((item.IcmsDesonDescNf ?? 0) == 1)
                        retorno.ValorBaseCalculoServicoDescIcmsDesonNF -= (item.ValorIcmsDeson ?? 0);
                }

                // Tip products are separated only while tip items are enabled. With tips disabled,
                // those products count as ordinary items.
                if (gorjetaConfig.HabilitaItemGorjeta)
                {
                    if (item.CodigoProduto == gorjetaConfig.CodigoProdutoGorjeta
                        || item.CodigoProduto == gorjetaConfig.CodigoProdutoGorjetaExcedente)
                    {
                        retorno.ValorTotalItensGorjeta += valorItem;

                        // Skips the non-tip totals below, so a tip item lands only in the tip and
                        // overall sums.
                        continue;
                    }
                }

                retorno.ValorTotalItensNaoGorjeta += valorItem;
                retorno.ValorTotalItensNaoGorjetaDescIcmsDesonNF += valorItem;
            }

            return retorno;
        }

        /// <summary>
        /// Public wrapper that returns the item totals, or the caught exception, inside a response.
        /// </summary>
        public SingleResponse<TotalizacaoItens> TotalizarItens(int codPedido)
        {
            try
            {
                var retorno = TotalizarItensInternal(codPedido);

                return new SingleResponse<TotalizacaoItens>(retorno);
            }
            catch(Exception ex)
            {
                Logger?.WriteError(ex, "Erro");

                return new SingleResponse<TotalizacaoItens>(ex);
            }
        }

        /// <summary>
        /// Checks that the order exists and is not deleted before reading it again through the
        /// internal method. A missing order surfaces as a validation error in the response.
        /// </summary>
        public SingleResponse<TaxaDesconto> SelecionarTaxasDescontos(int codPedido)
        {
            try
            {
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codPedido && r.DATADELETE == null).FirstOrDefault();

                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

                var retorno = SelecionarTaxasDescontosInternal(codPedido);

                return new SingleResponse<TaxaDesconto>(retorno);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Erro");

                return new SingleResponse<TaxaDesconto>(ex);
            }
        }

        /// <summary>
        /// Calcula as Taxas e Descontos. 
        /// </summary>
        /// <param name="taxa">Taxas e descontos do pedido</param>
        /// <param name="itens">Totalização dos itens do pedido</param>
        /// <returns></returns>
        private TaxaDesconto CalcularTaxasDescontosInternal(TaxaDesconto taxa, TotalizacaoItens itens)
        {
            // Results are written into a fresh instance. A percentage that is null or not above
            // zero leaves the copied total unchanged.
            TaxaDesconto retorno = new TaxaDesconto();

            taxa.CopyPropertiesTo(retorno);

            if (retorno.PercentualTaxaServico.GetValueOrDefault() > 0)
                retorno.TotalServico = CalculoHelper.CalcularValor(itens.ValorBaseCalculoServico, retorno.PercentualTaxaServico.Value, retorno.TotalServico);

            if (retorno.PercentualDesconto.GetValueOrDefault() > 0)
                retorno.TotalDesconto = CalculoHelper.CalcularValor(itens.ValorTotalItensNaoGorjeta, retorno.PercentualDesconto.Value, retorno.TotalDesconto);

            return retorno;
        }

        /// <summary>
        /// Realiza o cálculo de taxas e descontos de um pedido
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="taxa">Taxas e descontos configurados do pedido</param>
        /// <returns></returns>
        public SingleResponse<TaxaDesconto> CalcularTaxasDescontos(int codPedido, TaxaDesconto taxa)
        {
            try
            {
                // Validates the order before both reads, because the internal selector
                // dereferences the order without a null check.
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codPedido && r.DATADELETE == null).FirstOrDefault();

                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

                // The rates passed in are used; the stored ones only when none are passed.
                var taxaDB = SelecionarTaxasDescontosInternal(codPedido);
                var itens = TotalizarItensInternal(codPedido);

                TaxaDesconto retorno = CalcularTaxasDescontosInternal(taxa ?? taxaDB, itens);

                //Cálculo e Update no IVA não será feito aqui. Será feito na tela de pagamento chamando o método de CalcularTotaisPedido()

                return new SingleResponse<TaxaDesconto>(retorno);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Erro");

                return new SingleResponse<TaxaDesconto>(ex);
            }
        }


        /// <summary>
        /// Retorna os totais do pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public SingleResponse<TotalizacaoPedido> RetornarTotaisPedido(int codPedido)
        {
            // Mixes freshly summed item totals with values stored on the order (delivery, IVA,
            // ICMS deson discount, rates), so the rates reflect the last save rather than a
            // recalculation.
            SingleResponse<TotalizacaoPedido> retorno;
            TotalizacaoPedido totalizacao = new TotalizacaoPedido();

            try
            {
                var pedido = Db.PEDIDOS.AsNoTracking().Where(r => r.CODIGO == codPedido && r.DATADELETE == null).FirstOrDefault();

                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

                totalizacao.Itens = TotalizarItensInternal(codPedido);
                totalizacao.ValorTotalPago = CalcularTotalPago(codPedido);
                totalizacao.ValorTotalEntrega = pedido.VALORENTREGA;
                totalizacao.ValorTotalIva = pedido.VALORIVA ?? 0;
                totalizacao.ValorTotalDescontoIcmsDeson = pedido.TOTALDESCONTOICMSDESON ?? 0;

                var taxas = SelecionarTaxasDescontosInternal(codPedido);

                totalizacao.PercentualDesconto = taxas.PercentualDesconto;
                totalizacao.ValorTotalDesconto = taxas.TotalDesconto;
                totalizacao.PercentualServico = taxas.PercentualTaxaServico;
                totalizacao.ValorTotalServico = taxas.TotalServico;

                retorno = new SingleResponse<TotalizacaoPedido>(totalizacao);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Erro");

                retorno = new SingleResponse<TotalizacaoPedido>(ex);
            }

            return retorno;
        }


        /// <summary>
        /// Loads the order for changing it and rejects one that is missing, closed or deleted, in
        /// that order. Callers that save changes go through here.
        /// </summary>
        private PEDIDOS SelecionarPedidoAlteracaoInternal(int codPedido)
        {
            PEDIDOS pedido = Db.PEDIDOS.Find(codPedido);
            
            if (pedido == null)
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

            if (pedido.DATAFECHAMENTO != null)
                throw new RuleValidationException($"Pedido {codPedido} está finalizado.");

            if (pedido.DATADELETE != null)
                throw new RuleValidationException($"Pedido {codPedido} está excluído.");

            return pedido;
        }


        /// <summary>
        /// Realiza o cálculo dos totais do pedido e salva no banco. Sem retorno.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns></returns>
        public IExecutionResponse CalcularTotaisPedido(int codPedido)
        {
            IExecutionResponse retorno;

            try
            {
                // Items and rates are read before the order is validated. A missing or deleted
                // order still reaches the validation error, but only once those reads are done.
                var totalizacao = TotalizarItensInternal(codPedido);
                TaxaDesconto taxas = SelecionarTaxasDescontosInternal(codPedido);
                PEDIDOS pedido = SelecionarPedidoAlteracaoInternal(codPedido);

                //Não deve calcular taxa de serviço em Take Out e Delivery independente da config da tela
                if (pedido.NUMERO == (int)PedidosTipo.Delivery || pedido.NUMERO == (int)PedidosTipo.Balcao)
                    taxas.PercentualTaxaServico = null;

                //Calcula a Taxa de Serviço
                TaxaDesconto calculado = CalcularTaxasDescontosInternal(taxas, totalizacao);

                // Only the non-tip item total is stored as VALORTOTALITENS, so tip items are left
                // out of the stored item value.
                pedido.VALORTOTALITENS = totalizacao.ValorTotalItensNaoGorjeta;
                pedido.PERCENTUALDESCONTO = calculado.PercentualDesconto;
                pedido.TOTALDESCONTO = calculado.TotalDesconto;
                pedido.PERCENTUALTAXASERVICO = calculado.PercentualTaxaServico;
                pedido.TOTALSERVICO = calculado.TotalServico;

                // Totals are saved before the IVA step. If loading the fiscal configuration or
                // calculating IVA fails, the new totals remain stored while the response reports
                // the error.
                Db.SaveChanges();

                #region []INTEGRAÇÃO COM CALCULADORA FISCAL

                var configuracaoFiscalResponse = srvConfiguracao.ObterConfiguracoesIva();
                if (!configuracaoFiscalResponse.Success)
                    throw new ResponseException(configuracaoFiscalResponse);

                // IVA is recalculated only when the fiscal configuration is active. Otherwise the
                // stored VALORIVA is left as it was.
                if (configuracaoFiscalResponse.Model.Ativo)
                {
                    //Recalcula IVA
                    var responseIva = srvCalculaduraFiscal.CalcularIva(codPedido);
                    if (!responseIva.Success)
                        throw new ResponseException(responseIva);
                }
                #endregion

                retorno = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }


        /// <summary>
        /// Builds a summary from stored order columns, so it reflects the last saved calculation.
        /// Unlike the other readers, it finds the order regardless of DATADELETE.
        /// </summary>
        public SingleResponse<ResumoValoresPedido> SelecionarTotaisPedido(int codPedido)
        {
            SingleResponse<ResumoValoresPedido> response;
            try
            {
                var pedido = Db.PEDIDOS.AsNoTracking().Where(r => r.CODIGO == codPedido).FirstOrDefault();

                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

                var model = new ResumoValoresPedido()
                {
                    ValorItens = pedido.VALORTOTALITENS ?? 0,
                    ValorEntrega = pedido.VALORENTREGA,
                    ValorServico = pedido.TOTALSERVICO ?? 0,
                    ValorIva = pedido.VALORIVA ?? 0,
                    ValorDesconto = pedido.TOTALDESCONTO ?? 0
                };
                // Example: items 100, service 10, delivery 5, IVA 0 and discount 15 give a total
                // of 100. With 40 paid, 60 remains to be paid.
                model.ValorTotal = (model.ValorItens + model.ValorServico + model.ValorEntrega + model.ValorIva - model.ValorDesconto);
                model.ValorPago = CalcularTotalPago(codPedido);
                model.ValorRestantePagar = (model.ValorTotal - model.ValorPago);

                response = new SingleResponse<ResumoValoresPedido>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Only a generic message reaches the caller here; the exception itself goes only
                // to the logger.
                response = new SingleResponse<ResumoValoresPedido>(false, "Ocorreu um erro na seleção de totais do pedido.");
            }

            return response;
        }

        /// <summary>
        /// Atualiza as Taxas e Descontos do pedido. Sem retorno.
        /// </summary>
        /// <param name="codPedido"></param>
        /// <param name="taxaDesconto"></param>
        /// <returns></returns>
        public IExecutionResponse AtualizarTaxasDescontos(int codPedido, TaxaDesconto taxaDesconto)
        {
            try
            {
                PEDIDOS pedido = SelecionarPedidoAlteracaoInternal(codPedido);

                pedido.TOTALDESCONTO = taxaDesconto.TotalDesconto;
                pedido.PERCENTUALDESCONTO = taxaDesconto.PercentualDesconto;
                pedido.TOTALSERVICO = taxaDesconto.TotalServico;
                pedido.PERCENTUALTAXASERVICO = taxaDesconto.PercentualTaxaServico;
                pedido.VALORENTREGA = taxaDesconto.ValorEntrega;
                Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
        }
    }
}

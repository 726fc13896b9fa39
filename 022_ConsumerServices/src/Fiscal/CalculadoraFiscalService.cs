/*
 * Recomputes the fiscal values of an order's items and stores them through the shared Db context.
 * CalcularIva and CalcularImpostos both start with PrepararItensFiscais, which deletes the order's
 * fiscal rows, rebuilds each item's gross and net value (CalcularValor), and spreads surcharges
 * and discounts over the items (CalcularRateio). The IVA path then totals IVA onto the order. The
 * tax path fills ICMS, then PIS/COFINS according to the document model, then IS and IBS/CBS, whose
 * base depends on the earlier taxes. The helper services and the tip and NF configuration read by
 * these steps are set in Inicializar. Recalcular reruns the tax path for an existing NFC-e and
 * writes a log entry.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Core.Json;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels;
using Consumer.Services.Config;
using Consumer.Services.Fiscal;
using Consumer.Services.Geral;
using Consumer.Services.Pedido;
using Consumer.Services.Produto;
using Consumer.Services.Rateio;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using ElementoItemPedidoViewModel = Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels.ElementoItemPedidoViewModel;
using GrupoItemPedidoViewModel = Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels.GrupoItemPedidoViewModel;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Each public entry point returns an IExecutionResponse instead of throwing. Internal steps
    /// pass failures up by wrapping them in ResponseException, and the outer catch returns the
    /// wrapped response.
    /// </summary>
    public class CalculadoraFiscalService : ServiceContext
    {
        /// <summary>
        /// Tip configuration read by CalcularRateio: the two tip product codes and whether the tip
        /// is billed as an item.
        /// </summary>
        private GorjetaViewModel configGorjeta;
        /// <summary>
        /// NF configuration whose FormaCalcIcmsDeson is passed to every ICMS calculation in
        /// CalcularIcms.
        /// </summary>
        private ConfigNFViewModel configNF;
        /// <summary>
        /// The helper services below are created in Inicializar with this instance's logger and Db,
        /// so they stay null until it has run.
        /// </summary>
        private ConfigNFCeService srvConfigNfce;
        private ConfigIcmsService srvConfigIcms;
        private ConfiguracaoService srvConfiguracao;
        private LogGeralService srvLogGeral;
        private ProdutoService srvProduto;
        private TributoService srvTributo;
        private PedidoComumService srvPedidoPedidoComum;

        #region IVA

        /// <summary>
        /// Realiza o cálculo de IVA dos itens.
        /// </summary>
        /// <param name="itens">Lista de ITENSPEDIDO.</param>
        /// <returns>SingleResponse de CalculoIvaItensInfo contendo o valor total do IVA.</returns>
        private SingleResponse<CalculoIvaItensInfo> CalcularIvaItens(IEnumerable<ITENSPEDIDO> itens)
        {
            // Accumulates the IVA value of every item; AtualizarIvaPedido later writes this total
            // onto the order.
            CalculoIvaItensInfo info = new CalculoIvaItensInfo();
            IvaCalculado calc;

            // Obtem configurações de IVA (percentual) via ConfiguracaoService.
            SingleResponse<Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels.IvaConfig> respConfig = srvConfiguracao.ObterConfiguracoesIva();
            // When the IVA configuration cannot be read, its error is returned in the caller's
            // response type before any item is changed.
            if (!respConfig.Success)
            {
                return respConfig.ToSingleResponse<CalculoIvaItensInfo>();
            }

            Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels.IvaConfig confIva = respConfig.Model;

            // Items come from SelecionarItens, so each one has an ITEMPEDIDOFISCAL row;
            // enumerating the query here runs it against the database.
            foreach (ITENSPEDIDO item in itens)
            {
                // IVA is computed on VALORLIQUIDO, which already includes the rateio from
                // CalcularRateio, so this must run after PrepararItensFiscais.
                calc = CalculadoraImpostos.CalcularIva(item.ITEMPEDIDOFISCAL.VALORLIQUIDO, confIva.Percentual);
                item.ITEMPEDIDOFISCAL.IVAPERCENCUAL = calc.Percentual;
                item.ITEMPEDIDOFISCAL.IVAVALOR = calc.ValorIva;
                info.ValorTotal += calc.ValorIva;
            }

            // Saves the per-item percent and value before the order-level total is written in a
            // separate save.
            Db.SaveChanges();
            return new SingleResponse<CalculoIvaItensInfo>(info);
        }

        private IExecutionResponse AtualizarIvaPedido(int codigoPedido, CalculoIvaItensInfo info)
        {
            // Assumes the order exists, because SelecionarPedido returns null when no order
            // matches.
            this.SelecionarPedido(codigoPedido).VALORIVA = info.ValorTotal;
            Db.SaveChanges();
            return new ExecutionResponse();
        }

        /// <summary>
        /// Realiza os cálculos de Valor do item, rateio são atributos diversos.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        public IExecutionResponse CalcularIva(int codigoPedido)
        {
            // Runs the whole IVA flow in this order: prepare items, compute IVA per item, then
            // store the total on the order.
            IExecutionResponse resposta;

            try
            {
                // Counts only items that are not soft-deleted. An order with none returns success
                // with a message and leaves the existing fiscal rows untouched.
                if (Db.ITENSPEDIDO.Where(r => r.CODIGOPEDIDO == codigoPedido && r.DATADELETE == null).Count() == 0)
                {
                    resposta = new ExecutionResponse(true, "Não existem itens para o cálculo.");
                    return resposta;
                }

                // Prepara os itens fiscais: remove antigos, calcula valor e rateio
                IExecutionResponse resp = this.PrepararItensFiscais(codigoPedido);
                if (!resp.Success)
                {
                    // Jumps to the ResponseException catch, which returns the failed step's
                    // response unchanged.
                    throw new ResponseException(resp);
                }

                // Seleciona itens para o cálculo do Iva.
                IQueryable<ITENSPEDIDO> itens = this.SelecionarItens(codigoPedido);

                // Efetia cálculo do Iva.
                SingleResponse<CalculoIvaItensInfo> respIva = this.CalcularIvaItens(itens);
                if (!respIva.Success)
                {
                    throw new ResponseException(respIva);
                }

                // Aualiza Iva do Item e Iva do Pedido.
                resp = this.AtualizarIvaPedido(codigoPedido, respIva.Model);
                if(!resp.Success)
                {
                    throw new ResponseException(resp);
                }

                resposta = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                // A step failure is returned as-is, without logging; only unexpected exceptions
                // below are logged.
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged and returned as a failed response with the same
                // resource message.
                Logger?.WriteError(ex, Resources.Services.CalculadoraFiscalServiceRes.ErroCalcularValorIva);
                resposta = new ExecutionResponse(ex, Resources.Services.CalculadoraFiscalServiceRes.ErroCalcularValorIva);
            }

            return resposta;
        }
        #endregion
      

        /// <summary>
        /// Relies on the base constructor for logger and context setup.
        /// </summary>
        public CalculadoraFiscalService()
            :base()
        {
        }

        /// <summary>
        /// Passes the logger and context to ServiceContext; Db used throughout is that context.
        /// </summary>
        public CalculadoraFiscalService(ILogger logger, CALVONO.Consumer.Data.Context.ConsumerContext context)
            : base(logger, context)
        {
        }

        #region Preparo dos itens fiscais
        /// <summary>
        /// Builds the helper services on the same logger and Db, then loads the configuration that
        /// the calculation steps read.
        /// </summary>
        public override void Inicializar()
        {
            this.srvConfigNfce = new ConfigNFCeService(this.Logger, Db);
            this.srvConfigIcms = new ConfigIcmsService(this.Logger, Db);
            this.srvConfiguracao = new ConfiguracaoService(this.Logger, Db);
            this.srvLogGeral = new LogGeralService(this.Logger, Db);
            this.srvProduto = new ProdutoService(this.Logger, Db);
            this.srvTributo = new TributoService(this.Logger, Db);
            this.srvPedidoPedidoComum = new PedidoComumService(this.Logger, Db);

            // Both configurations are read once here, so later changes to them are seen only after
            // Inicializar runs again.
            this.configGorjeta = srvConfigNfce.ObterConfigGorjeta();
            this.configNF = this.srvConfigNfce.ObterConfigNF();
        }

        /// <summary>
        /// Returns null when no order has the given code.
        /// </summary>
        private PEDIDOS SelecionarPedido(int codigoPedido)
        {
            return Db.PEDIDOS.Where(r => r.CODIGO == codigoPedido).FirstOrDefault();
        }

        /// <summary>
        /// Keeps only items that are not soft-deleted and already have a fiscal row. Items that
        /// CalcularValor gave no fiscal row are therefore left out of rateio and every tax step.
        /// The query is deferred, so each enumeration runs it again.
        /// </summary>
        private IQueryable<ITENSPEDIDO> SelecionarItens(int codigoPedido)
        {
            return Db.ITENSPEDIDO.Where(r => r.CODIGOPEDIDO == codigoPedido
                            && r.DATADELETE == null
                            && r.ITEMPEDIDOFISCAL != null)
                        .AsQueryable();
        }

        /// <summary>
        /// Remove os itens fiscais para o pedido.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <returns>Retorna true ou false.</returns>
        private ExecutionResponse RemoverItemPedidoFiscal(int codigoPedido)
        {
            // Deletes every fiscal row of the order, with its IS and IBS/CBS children, so that
            // CalcularValor can rebuild them from scratch.
            ExecutionResponse resposta = null;

            try
            {
                // The Include calls load the child rows so they can be removed explicitly. The
                // filter is by order only, so rows of soft-deleted items are removed as well.
                var itens = Db.ITEMPEDIDOFISCAL
                            .Include(r => r.ITEMPEDIDOFISCALIS)
                            .Include(r => r.ITEMPEDIDOFISCALIBSCBS)
                            .Where(r => r.ITENSPEDIDO.CODIGOPEDIDO == codigoPedido)
                            .ToList();

                // Having no fiscal rows counts as success, so an order that is calculated for the
                // first time goes on to CalcularValor.
                if (itens.Count() == 0)
                {
                    resposta = new ExecutionResponse(true, "Nenhum item fiscal encontrado.");
                    return resposta;
                }

                // Children are marked for removal before their parent, and all removals are saved
                // together below.
                foreach (ITEMPEDIDOFISCAL item in itens)
                {
                    if (item.ITEMPEDIDOFISCALIS != null)
                    {
                        Db.ITEMPEDIDOFISCALIS.Remove(item.ITEMPEDIDOFISCALIS);
                    }

                    if (item.ITEMPEDIDOFISCALIBSCBS != null)
                    {
                        Db.ITEMPEDIDOFISCALIBSCBS.Remove(item.ITEMPEDIDOFISCALIBSCBS);
                    }

                    Db.ITEMPEDIDOFISCAL.Remove(item);
                }

                Db.SaveChanges();

                resposta = new ExecutionResponse(true, "Itens fiscais removidos com sucesso");
            }
            catch (Exception ex)
            {
                // Errors become a failed response carrying the innermost exception message instead
                // of propagating.
                resposta =  new ExecutionResponse(false, "Ocorreu um erro ao excluir itens fiscais: " + ex.GetInnerMostExceptionMessage());
            }

            return resposta;
        }

        /// <summary>
        /// Prepara os itens fiscais de acordo com os registros 
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        private IExecutionResponse PrepararItensFiscais(int codigoPedido)
        {
            // The order is required. CalcularValor creates the fiscal rows with VALORBRUTO and
            // VALORLIQUIDO, and CalcularRateio reads VALORBRUTO and overwrites VALORLIQUIDO. Each
            // step saves its own changes, so a failure in a later step leaves the earlier saves in
            // place.
            IExecutionResponse resposta;

            try
            {
                // Remove os itens fiscais antigos
                IExecutionResponse resp = this.RemoverItemPedidoFiscal(codigoPedido);
                if (!resp.Success)
                {
                    throw new ResponseException(resp);
                }

                // Reprocessa os itens fiscais
                resp = this.CalcularValor(codigoPedido);
                if (!resp.Success)
                {
                    throw new ResponseException(resp);
                }

                resp = this.CalcularRateio(codigoPedido);
                if (!resp.Success)
                {
                    throw new ResponseException(resp);
                }

                resposta = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are wrapped whole in the failed response.
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }
        #endregion

        #region Impostos
        /// <summary>
        /// Base de todos os cálculos dos impostos, realiza os cálculo do valor de ICMS, PIS E COFINS,
        /// esta rotina pode ser executada para os modelos de notas: 
        /// SAT, NFCe, NFeServ.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <param name="modeloDoc">Modelo de documento fiscal.</param>
        public IExecutionResponse CalcularImpostos(int codigoPedido, ModelosDocumentoFiscal modeloDoc)
        {
            // Collects validation messages from the tax steps; they do not stop the calculation,
            // they only turn the final response into a failure.
            IExecutionResponse resposta;
            List<string> mensagens = new List<string>();

            try
            {
                // Recalcula itens fiscais antes de realizar os cálculos dos impostos
                IExecutionResponse resp = this.PrepararItensFiscais(codigoPedido);
                if (!resp.Success)
                {
                    throw new ResponseException(resp);
                }

                // Seleciona os itens já rateados para o cálculo dos impostos
                List<ITENSPEDIDO> itens = this.SelecionarItens(codigoPedido).ToList();

                // Realiza cálculo do ICMS
                List<string> itensErroValidacao = CalcularIcms(itens);
                // A missing ICMS situation is only reported; the item is still calculated.
                if (itensErroValidacao.Count > 0)
                {
                    mensagens.AddRange(itensErroValidacao);
                }

                // Realiza cálculo do PIS/COFINS
                switch (modeloDoc)
                {
                    case ModelosDocumentoFiscal.NFe:
                    case ModelosDocumentoFiscal.NFCe:
                        CalcularPisCofinsNfce(itens);
                        break;
                    case ModelosDocumentoFiscal.CFeSAT:
                    case ModelosDocumentoFiscal.MFeSAT:
                        CalcularPisCofinsSat(itens);
                        break;
                }

                // Runs last because its base subtracts the ICMS, FCP, PIS and COFINS values set
                // above. It runs for every document model.
                List<string> itensErroIsIbsCbs = CalcularIsIbsCbs(itens);
                if(itensErroIsIbsCbs.Count >0)
                {
                    mensagens.AddRange(itensErroIsIbsCbs);
                }

                // Saves the calculated values even when validation messages were collected.
                Db.SaveChanges();

                if (mensagens.Count == 0)
                {
                    resposta = new ExecutionResponse();
                }
                else
                {
                    // Returns failure with each collected message in ErrorMessages.
                    resposta = new ExecutionResponse(false, "Existem validações no cálculo.")
                    {
                        ErrorMessages = mensagens
                    };
                }
            }
            catch (ResponseException ex)
            {
                // Unlike CalcularIva, step failures are logged here before being returned.
                Logger?.WriteResponse(ex.Response);
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Unexpected exceptions are logged and reported with the innermost exception
                // message.
                resposta = new ExecutionResponse(false, "Ocorreu um erro ao calcular valores: " + ex.GetInnerMostExceptionMessage());
            }

            return resposta;
        }

        /// <summary>
        /// When the item has a product detail code above zero, the product is reached through that
        /// detail; otherwise the item's own product link is used.
        /// </summary>
        private PRODUTOS SelecionarProduto(ITENSPEDIDO itempedido)
        {
            if (itempedido.CODIGOPRODUTODETALHE > 0)
            {
               return itempedido.PRODUTODETALHE.PRODUTOS;
            }

            return itempedido.PRODUTOS;
        }

        /// <summary>
        /// Rateio o valor do frete, desconto, despesas acessórias.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        private IExecutionResponse CalcularRateio(int codigoPedido)
        {
            // Spreads the order's surcharges, discounts and tip over its items and stores each
            // item's share and net value.
            decimal totalAcrescimos = 0;
            decimal totalDescontos = 0;
            decimal valorGorjetaItem = 0;

            // Seleciona o pedido
            PEDIDOS pedido = this.SelecionarPedido(codigoPedido);

            // Seleciona os itens do pedido           
            IQueryable<ITENSPEDIDO> itens = this.SelecionarItens(codigoPedido);

            // Totaliza acréscimos diversos das despesas e valores diversos.
            pedido.TOTALACRESCIMO = pedido.VALORENTREGA + pedido.VALORTROCO.ToDecimal();
            totalAcrescimos = pedido.TOTALACRESCIMO.ToDecimal();
            totalDescontos = pedido.TOTALDESCONTO.ToDecimal();

            // Counts the items whose product is one of the two tip products; the query runs at
            // this line.
            int contagem = itens.Where(r => r.PRODUTODETALHE.CODIGOPRODUTO == configGorjeta.CodigoProdutoGorjeta || r.PRODUTODETALHE.CODIGOPRODUTO == configGorjeta.CodigoProdutoGorjetaExcedente).Count();

            pedido.TOTALACRESCIMO += pedido.TOTALSERVICO.ToDecimal();
            // When the tip is not billed as an item, the service fee is spread as a normal
            // surcharge. In the example totalAcrescimos becomes 10. An order that already has tip
            // items and a service fee is rejected here.
            if (!configGorjeta.HabilitaItemGorjeta)
            {
                if (contagem > 0 && pedido.TOTALSERVICO.ToDecimal() > 0)
                {
                    return new ExecutionResponse(false,
                        "A configuração de Gorjeta como item está desabilitada, porém, o\r\n" +
                        "pedido não foi finalizado com esta configuração. Por favor, realize a emissão do\r\n" +
                        "cupom fiscal com a configuração de gorjeta existente no momento do fechamento.");
                }

                totalAcrescimos += pedido.TOTALSERVICO.ToDecimal();
            }
            else
            {
                // When the tip is billed as an item, an order with a service fee but no tip item
                // is rejected.
                if (contagem <= 0 && pedido.TOTALSERVICO.ToDecimal() > 0)
                {
                    return new ExecutionResponse(false,
                        "A configuração de Gorjeta como item está habilitada, porém, o\r\n" +
                        "pedido não foi finalizado com esta configuração. Por favor, realize a emissão do\r\n" +
                        "cupom fiscal com a configuração de gorjeta existente no momento do fechamento.");
                }

                // The service fee goes to the calculator separately, and the tip items are removed
                // from the rateio list so the tip is not spread onto itself. In the example
                // totalAcrescimos stays 7 and 3 is passed as ValorGorjetaItem.
                valorGorjetaItem = pedido.TOTALSERVICO.ToDecimal();
                itens = itens.Where(r => r.PRODUTODETALHE.CODIGOPRODUTO != configGorjeta.CodigoProdutoGorjeta && r.PRODUTODETALHE.CODIGOPRODUTO != configGorjeta.CodigoProdutoGorjetaExcedente);
            }

            // Verifica se TOTALACRESCIMO é zero, para não enviar para o rateio.
            if (pedido.TOTALACRESCIMO == 0)
            {
                pedido.TOTALACRESCIMO = null;
            }

            // Obtém lisa de itens para o rateio
            List<ITENSPEDIDO> itensPedidoOrdenado = itens
                .AsNoTracking()
                .OrderBy(r => r.ITEMPEDIDOFISCAL.VALORBRUTO)
                .ThenBy(r => r.CODIGO)
                .ToList();

            // Each rateio entry carries only the item code and its gross value from CalcularValor.
            List<ItemRateio<int>> itensRateio = new List<ItemRateio<int>>();
            ItemRateio<int> item = null;
            foreach (ITENSPEDIDO el in itensPedidoOrdenado)
            {
                item = new ItemRateio<int>()
                {
                    Id = el.CODIGO,
                    ValorBruto = el.ITEMPEDIDOFISCAL.VALORBRUTO,
                };

                itensRateio.Add(item);
            }

            // Realizar o rateio do acréscimo e desconto.
            CalculadoraRateioParam<int> param = new CalculadoraRateioParam<int>()
            {
                Itens = itensRateio,
                ValorBase = pedido.VALORTOTALITENS.ToDecimal(),
                ValorGorjetaItem = valorGorjetaItem,
                ValorAcrescimo = totalAcrescimos,
                ValorDesconto = totalDescontos,
                ValorDescontoIcmsDeson = pedido.TOTALDESCONTOICMSDESON.ToDecimal(),
                ValorFinal = pedido.ValorFinal,
                ValorMinimoItem = 0.01m,
                ExibirItens = false
            };

            CalculadoraRateio<int> rateio = new CalculadoraRateio<int>(this.Logger, param);

            ListResponse<ItemRateado<int>> resp = rateio.Calcular();

            // On failure the calculator's response is returned before this method saves anything.
            if (!resp.Success)
            {
                return resp;
            }

            // Atualiza o valor rateado nos itens
            foreach (ItemRateado<int> item1 in resp.Model)
            {
                ITENSPEDIDO itemEdit = Db.ITENSPEDIDO
                                            .Where(r => r.CODIGO == item1.Id)
                                            .First();

                itemEdit.ITEMPEDIDOFISCAL.VALORRATEIOACRESCIMO = item1.ValorRateioAcrescimo;
                itemEdit.ITEMPEDIDOFISCAL.VALORRATEIODESCONTO = item1.ValorRateioDesconto;
                itemEdit.ITEMPEDIDOFISCAL.VALORLIQUIDO = item1.ValorLiquido;
            }

            // Saves both the order totals set above and the items' rateio values.
            Db.SaveChanges();

            return new ExecutionResponse();
        }

        /// <summary>
        /// Realiza o cálculo do ICMS, atualiza os itens informados.
        /// </summary>
        private List<string> CalcularIcms(IEnumerable<ITENSPEDIDO> itens)
        {
            // Returns the names of products without an ICMS situation; the caller merges them into
            // its messages.
            List<string> itensErroValidacao = new List<string>();

            NFeItemIcms respicms = null;
            PRODUTOS produto = null;
            foreach (ITENSPEDIDO item in itens)
            {
                produto = SelecionarProduto(item);

                // ICMS parameters come per product from TributoService. The presumed-credit code
                // and percent are then replaced with the product's own values.
                InfoIcms info = srvTributo.SelecionarInfoIcms(produto.CODIGO);

                info.CodCredPresumido_I05h = produto.CODCREDPRESUMIDO;
                info.PerCredPresumido_I05i = produto.PERCREDPRESUMIDO;

                if (string.IsNullOrEmpty(info.SituacaoTributaria_N12))
                {
                    itensErroValidacao.Add("O produto " + produto.NOME + " não possui situação tributária!");
                }


                // The ICMS base is the net value after rateio. The desoneration method comes from
                // configNF and whether desoneration lowers the note value comes from the order.
                respicms = CalculadoraImpostos.CalcularIcms(info,
                        item.ITEMPEDIDOFISCAL.VALORLIQUIDO,
                        configNF.FormaCalcIcmsDeson,
                        item.PEDIDOS.ICMSDESONDIMINUIVALORNF);

                // The result is written straight into the tracked fiscal row; nothing is saved
                // until the caller's SaveChanges.
                CopiarIcmsPara(respicms, item.ITEMPEDIDOFISCAL);
            }
            return itensErroValidacao;
        }

        /// <summary>
        /// Copies each field of the ICMS result onto the fiscal row, overwriting earlier values. A
        /// new result field is stored only once it is mapped here.
        /// </summary>
        private void CopiarIcmsPara(NFeItemIcms respicms, ITEMPEDIDOFISCAL ITEMPEDIDOFISCAL)
        {
            ITEMPEDIDOFISCAL.ICMSSITTRIBUTARIA = respicms.N12_CST;
            ITEMPEDIDOFISCAL.ICMSMODBASECALC = respicms.N13_modBC;
            ITEMPEDIDOFISCAL.ICMSPERCREDUCBASECALC = respicms.N14_pRedBC;
            ITEMPEDIDOFISCAL.ICMSVALBASECALC = respicms.N15_vBC;
            ITEMPEDIDOFISCAL.ICMSPERC = respicms.N16_pICMS;
            ITEMPEDIDOFISCAL.ICMSVAL = respicms.N17_vICMS;

            ITEMPEDIDOFISCAL.ICMSPERCFCP = respicms.N17b_pFCP;
            ITEMPEDIDOFISCAL.ICMSVALFCP = respicms.N17c_vFCP;

            ITEMPEDIDOFISCAL.ICMSSTMODBASECALC = respicms.N18_modBCST;
            ITEMPEDIDOFISCAL.ICMSSTPERCMVA = respicms.N19_pMVAST;
            ITEMPEDIDOFISCAL.ICMSSTPERCREDUBC = respicms.N20_pRedBCST;
            ITEMPEDIDOFISCAL.ICMSSTVALBC = respicms.N21_vBCST;
            ITEMPEDIDOFISCAL.ICMSSTPERC = respicms.N22_pICMSST;
            ITEMPEDIDOFISCAL.ICMSSTVAL = respicms.N23_vICMSST;

            ITEMPEDIDOFISCAL.ICMSSTPERCFCP = respicms.N23b_pFCPST;
            ITEMPEDIDOFISCAL.ICMSSTVALFCP = respicms.N23d_vFCPST;

            ITEMPEDIDOFISCAL.ICMSSTRETVALBC = respicms.N26_vBCSTRet;
            ITEMPEDIDOFISCAL.ICMSSTALIQSUPCONSUMIDOR = respicms.N26a_pST;
            ITEMPEDIDOFISCAL.ICMSSTVALPROPRIOSUB = respicms.N26b_vICMSSubstituto;
            ITEMPEDIDOFISCAL.ICMSSTRETVAL = respicms.N27_vICMSSTRet;

            ITEMPEDIDOFISCAL.ICMSSTRETVALBCFCP = respicms.N27a_vBCFCPSTRet;
            ITEMPEDIDOFISCAL.ICMSSTRETPERCFCP = respicms.N27b_pFCPSTRet;
            ITEMPEDIDOFISCAL.ICMSSTRETVALFCP = respicms.N27d_vFCPSTRet;

            ITEMPEDIDOFISCAL.ICMSDESONERADOMOTIVO = respicms.N28_motDesICMS;
            ITEMPEDIDOFISCAL.ICMSDESONERADOVAL = respicms.N28a_vICMSDeson;
            ITEMPEDIDOFISCAL.ICMSDESONVALDESCNF = respicms.N28_vICMSDesonDescNF;

            ITEMPEDIDOFISCAL.ICMSSNPERCCREDITO = respicms.N29_pCredSN;
            ITEMPEDIDOFISCAL.ICMSSNVALCREDITO = respicms.N30_vCredICMSSN;

            ITEMPEDIDOFISCAL.ICMSEFETPERCREDUBC = respicms.N34_pRedBCEfet;
            ITEMPEDIDOFISCAL.ICMSEFETVALBC = respicms.N35_vBCEfet;
            ITEMPEDIDOFISCAL.ICMSEFETPERC = respicms.N36_pICMSEfet;
            ITEMPEDIDOFISCAL.ICMSEFETVAL = respicms.N37_vICMSEfet;
        }

        /// <summary>
        /// Realiza o cálculo do Is, Ibs, Cbs no item.
        /// </summary>
        private List<string> CalcularIsIbsCbs(IEnumerable<ITENSPEDIDO> itens)
        {
            // Returns messages for products whose IS or IBS/CBS setup is only half filled.
            List<string> itensErroValidacao = new List<string>();

            InfoIs info = null;
            InfoIbsCbs infoIBS = null;

            NFeItemIs respIs = null;
            NFeItemIbsCbs respIBS = null;
            PRODUTOS produto = null;

            decimal baseCalculo;

            foreach (ITENSPEDIDO item in itens)
            {
                produto = SelecionarProduto(item);

                info = srvTributo.SelecionarInfoIs(produto.CODIGO);
                infoIBS = srvTributo.SelecionarInfoIbsCbs(produto.CODIGO);

                // The != between the two checks flags only when exactly one of CST and
                // classification is filled. When both are empty the product is treated as having
                // no IBS/CBS and is not reported.
                if (string.IsNullOrWhiteSpace(infoIBS.CST_UB13) != string.IsNullOrWhiteSpace(infoIBS.cClassTrib_UB14))
                {
                    itensErroValidacao.Add("O produto " + produto.NOME + " precisa da situação tributária e da classificação tributária do IBS/CBS.");
                }

                if (string.IsNullOrWhiteSpace(info.CSTIS_UB02) != string.IsNullOrWhiteSpace(info.cClassTribIS_UB03))
                {
                    itensErroValidacao.Add("O produto " + produto.NOME + " precisa da situação tributária e da classificação tributária do Imposto Seletivo.");
                }

                // The base is the net value minus ICMS, FCP, PIS and COFINS, with missing values
                // counted as 0. Example: 100 − 18 − 2 − 1.65 − 7.60 = 70.75. A negative result is
                // clamped to 0 below.
                baseCalculo = item.ITEMPEDIDOFISCAL.VALORLIQUIDO - item.ITEMPEDIDOFISCAL.ICMSVAL.GetValueOrDefault() - item.ITEMPEDIDOFISCAL.ICMSVALFCP.GetValueOrDefault() - item.ITEMPEDIDOFISCAL.PISVAL.GetValueOrDefault() - item.ITEMPEDIDOFISCAL.COFINSVAL.GetValueOrDefault();
                if (baseCalculo < 0)
                {
                    baseCalculo = 0;
                }


                // IS is calculated for every item, but CopiarImpostoSelectivoPara stores it only
                // when both its CST and classification are present.
                respIs = CalculadoraImpostos.CalcularImpostoSeletivo(info, baseCalculo);
                CopiarImpostoSelectivoPara(respIs, item.ITEMPEDIDOFISCAL);

                // IS is added to the IBS/CBS base. Continuing the example, an IS of 5 gives an
                // IBS/CBS base of 75.75.
                respIBS = CalculadoraImpostos.CalcularIbsCbs(infoIBS, baseCalculo + respIs.UB11_vIS);
                CopiarIBsCbsPara(respIBS, item.ITEMPEDIDOFISCAL);
            }
            return itensErroValidacao;
        }

        private void CopiarIBsCbsPara(NFeItemIbsCbs respIbsCbs, ITEMPEDIDOFISCAL ITEMPEDIDOFISCAL)
        {
            // Without both CST and classification no IBS/CBS row is created or updated. Because
            // the rows were deleted during preparation, such an item ends up with no IBS/CBS
            // record.
            if (string.IsNullOrWhiteSpace(respIbsCbs.UB13_CST) || string.IsNullOrWhiteSpace(respIbsCbs.UB14_cClassTrib))
            {
                return;
            }

            // The child row shares the fiscal row's CODIGO and is added to the context; it is
            // stored by the caller's SaveChanges.
            if (ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIBSCBS == null)
            {
                ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIBSCBS = new ITEMPEDIDOFISCALIBSCBS
                {
                    CODIGO = ITEMPEDIDOFISCAL.CODIGO
                };
                this.Db.ITEMPEDIDOFISCALIBSCBS.Add(ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIBSCBS);
            }

            // Every stored field below is overwritten from the result: the state, municipal, CBS
            // and regular-regime groups in turn.
            ITEMPEDIDOFISCALIBSCBS info = ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIBSCBS;

            info.UB13_CST = respIbsCbs.UB13_CST;
            info.UB14_CCLASSTRIB = respIbsCbs.UB14_cClassTrib;
            info.UB16_VBC = respIbsCbs.UB16_vBC;

            info.UB18_PIBSUF = respIbsCbs.UB18_pIBSUF;
            info.UB22_PDIF = respIbsCbs.UB22_pDif;
            info.UB23_VDIF = respIbsCbs.UB23vDif;
            info.UB25_VDEVTRIB = respIbsCbs.UB25_vDevTrib;
            info.UB27_PREDALIQ = respIbsCbs.UB27_pRedAliq;
            info.UB28_PALIQEFET = respIbsCbs.UB28_pAliqEfet;
            info.UB35_VIBSUF = respIbsCbs.UB35_vIBSUF;

            info.UB37_PIBSMUN = respIbsCbs.UB37_pIBSMun;
            info.UB41_PDIF = respIbsCbs.UB41_pDif;
            info.UB42_VDIF = respIbsCbs.UB42_vDif;
            info.UB44_VDEVTRIB = respIbsCbs.UB44_vDevTrib;
            info.UB46_PREDALIQ = respIbsCbs.UB46_pRedAliq;
            info.UB47_PALIQEFET = respIbsCbs.UB47_pAliqEfet;
            info.UB54_VIBSMUN = respIbsCbs.UB54_vIBSMun;

            info.UB54A_VIBS = respIbsCbs.UB54a_vIBS;

            info.UB56_PCBS = respIbsCbs.UB56_pCBS;
            info.UB60_PDIF = respIbsCbs.UB60_pDif;
            info.UB61_VDIF = respIbsCbs.UB61_vDif;
            info.UB63_VDEVTRIB = respIbsCbs.UB63_vDevTrib;
            info.UB65_PREDALIQ = respIbsCbs.UB65_pRedAliq;
            info.UB66_PALIQEFET = respIbsCbs.UB66_pAliqEfet;
            info.UB67_VCBS = respIbsCbs.UB67_vCBS;

            info.UB69_CSTREG = respIbsCbs.UB69_CSTReg;
            info.UB70_CCLASSTRIBREG = respIbsCbs.UB70_cClassTribReg;
            info.UB71_PALIQEFETREGIBSUF = respIbsCbs.UB71_pAliqEfetRegIBSUF;
            info.UB72_VTRIBREGIBSUF = respIbsCbs.UB72_vTribRegIBSUF;
            info.UB72A_PALIQEFETREGIBSMUN = respIbsCbs.UB72a_pAliqEfetRegIBSMun;
            info.UB72B_VTRIBREGIBSMUN = respIbsCbs.UB72b_vTribRegIBSMun;
            info.UB72C_PALIQEFETREGCBS = respIbsCbs.UB72c_pAliqEfetRegCBS;
            info.UB72D_VTRIBREGCBS = respIbsCbs.UB72d_vTribRegCBS;
        }

        private void CopiarImpostoSelectivoPara(NFeItemIs respIs, ITEMPEDIDOFISCAL ITEMPEDIDOFISCAL)
        {
            // Without both the IS CST and classification, nothing is stored for this item.
            if (string.IsNullOrWhiteSpace(respIs.UB02_CSTIS) || string.IsNullOrWhiteSpace(respIs.UB03_cClassTribIS))
            {
                return;
            }

            // Created on first use with the parent's CODIGO, the same way as the IBS/CBS row.
            if (ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIS == null)
            {
                ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIS = new ITEMPEDIDOFISCALIS
                {
                    CODIGO = ITEMPEDIDOFISCAL.CODIGO
                };
                this.Db.ITEMPEDIDOFISCALIS.Add(ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIS);
            }

            ITEMPEDIDOFISCALIS info = ITEMPEDIDOFISCAL.ITEMPEDIDOFISCALIS;

            info.UB02_CSTIS = respIs.UB02_CSTIS;
            info.UB03_CCLASSTRIBIS = respIs.UB03_cClassTribIS;
            info.UB05_VBCIS = respIs.UB05_vBCIS;
            info.UB06_PIS = respIs.UB06_pIS;
            info.UB07_PISESPEC = respIs.UB07_pISEspec;
            info.UB09_UTRIB = respIs.UB09_uTrib;
            info.UB10_QTRIB = respIs.UB10_qTrib;
            info.UB11_VIS = respIs.UB11_vIS;
        }

        /// <summary>
        /// Fills PIS and then COFINS for NFe/NFC-e items. Both are computed on VALORBRUTO or on
        /// quantity, not on the net value after rateio.
        /// </summary>
        private void CalcularPisCofinsNfce(IEnumerable<ITENSPEDIDO> itens)
        {
            PRODUTOS produto = null;

            decimal valor;
            decimal valorBase;
            decimal aliquotaReal;

            decimal valorCofins;
            decimal valorBaseCofins;
            decimal aliquotaRealCofins;

            foreach (ITENSPEDIDO el in itens)
            {
                valor = 0;
                valorBase = 0;
                aliquotaReal = 0;
                valorCofins = 0;
                valorBaseCofins = 0;
                aliquotaRealCofins = 0;

                // Seleciona os dados
                produto = SelecionarProduto(el);

                // Products without a PIS situation are given "07", which matches no branch below,
                // so their numeric PIS fields stay null.
                string valCSTPIS = "07";
                if (!string.IsNullOrEmpty(produto.SITUACAOTRIBUTARIAPIS))
                {
                    valCSTPIS = produto.SITUACAOTRIBUTARIAPIS;
                }

                // Preenche os dados validados e consistidos para a NFC-e
                el.ITEMPEDIDOFISCAL.PISSITTRIBUTARIA = valCSTPIS;
                // Clears every PIS field first so only the chosen branch's fields end up filled.
                el.ITEMPEDIDOFISCAL.PISVALBASECALC = null;
                el.ITEMPEDIDOFISCAL.PISPERC = null;
                el.ITEMPEDIDOFISCAL.PISQTDBASECALC = null;
                el.ITEMPEDIDOFISCAL.PISVALALIQ = null;
                el.ITEMPEDIDOFISCAL.PISVAL = null;

                // Percentage on the gross value, with base and rate truncated to 2 places.
                // Example: 10.00 at 1.65 gives 0.165, truncated to 0.16.
                if (valCSTPIS == "01" || valCSTPIS == "02")
                {
                    valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                    aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 2);

                    valor = FormatacaoHelper.Truncar(valorBase * (aliquotaReal / 100m), 2);

                    el.ITEMPEDIDOFISCAL.PISVALBASECALC = valorBase;
                    el.ITEMPEDIDOFISCAL.PISPERC = aliquotaReal;
                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }
                else if (valCSTPIS == "03")
                {
                    // Per unit: quantity and rate truncated to 4 places, value to 2. Example:
                    // quantity 2.5 at 0.1234 gives 0.3085, stored as 0.30.
                    valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                    aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 4);

                    valor = FormatacaoHelper.Truncar(valorBase * aliquotaReal, 2);

                    el.ITEMPEDIDOFISCAL.PISQTDBASECALC = valorBase;
                    el.ITEMPEDIDOFISCAL.PISVALALIQ = aliquotaReal;
                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }
                else if (valCSTPIS == "49" || valCSTPIS == "99")
                {
                    // For 49 and 99 the product's rate type selects percentage ("P") or per unit
                    // ("V"). With any other type, PISVAL is set to 0 and no base is stored.
                    if (produto.TIPOALIQUOTAPIS == "P")
                    {
                        valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                        aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 2);

                        valor = FormatacaoHelper.Truncar(valorBase * (aliquotaReal / 100m), 2);

                        el.ITEMPEDIDOFISCAL.PISVALBASECALC = valorBase;
                        el.ITEMPEDIDOFISCAL.PISPERC = aliquotaReal;
                    }
                    else if (produto.TIPOALIQUOTAPIS == "V")
                    {
                        valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                        aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 4);
                        valor = FormatacaoHelper.Truncar(valorBase * aliquotaReal, 2);

                        el.ITEMPEDIDOFISCAL.PISQTDBASECALC = valorBase;
                        el.ITEMPEDIDOFISCAL.PISVALALIQ = aliquotaReal;
                    }

                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }

                // COFINS follows exactly the same rules as PIS, with its own situation, rate and
                // rate-type fields.
                string valCSTCOFINS = "07";
                if (!string.IsNullOrEmpty(produto.SITUACAOTRIBUTARIACOFINS))
                {
                    valCSTCOFINS = produto.SITUACAOTRIBUTARIACOFINS;
                }

                // Preenche os dados validados e consistidos para a NFC-e
                el.ITEMPEDIDOFISCAL.COFINSSITTRIBUTARIA = valCSTCOFINS;
                // Clears every COFINS field so only the chosen branch's values remain.
                el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = null;
                el.ITEMPEDIDOFISCAL.COFINSPERC = null;
                el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = null;
                el.ITEMPEDIDOFISCAL.COFINSVALALIQ = null;
                el.ITEMPEDIDOFISCAL.COFINSVAL = null;

                // Percentage on the gross value, truncated to 2 places, as for PIS.
                if (valCSTCOFINS == "01" || valCSTCOFINS == "02")
                {
                    valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                    aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 2);

                    valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * (aliquotaRealCofins / 100m), 2);

                    el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = valorBaseCofins;
                    el.ITEMPEDIDOFISCAL.COFINSPERC = aliquotaRealCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
                else if (valCSTCOFINS == "03")
                {
                    // Per-unit COFINS on quantity, truncated to 4 places, with the value truncated
                    // to 2.
                    valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                    aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 4);

                    valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * aliquotaRealCofins, 2);

                    el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = valorBaseCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVALALIQ = aliquotaRealCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
                else if (valCSTCOFINS == "49" || valCSTCOFINS == "99")
                {
                    // With a rate type other than "P" or "V", COFINSVAL ends up 0 and no base is
                    // stored.
                    if (produto.TIPOALIQUOTACOFINS == "P")
                    {
                        valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                        aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 2);

                        valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * (aliquotaRealCofins / 100m), 2);

                        el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = valorBaseCofins;
                        el.ITEMPEDIDOFISCAL.COFINSPERC = aliquotaRealCofins;
                    }
                    else if (produto.TIPOALIQUOTACOFINS == "V")
                    {
                        valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                        aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 4);
                        valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * aliquotaRealCofins, 2);

                        el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = valorBaseCofins;
                        el.ITEMPEDIDOFISCAL.COFINSVALALIQ = aliquotaRealCofins;
                    }

                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
            }
        }

        /// <summary>
        /// SAT variant of the PIS/COFINS fill. It differs from the NFC-e routine in two places: CST
        /// 05 is calculated as a percentage, and only 99, not 49, uses the rate type.
        /// </summary>
        private void CalcularPisCofinsSat(IEnumerable<ITENSPEDIDO> itens)
        {
            PRODUTOS produto = null;

            decimal valor;
            decimal valorBase;
            decimal aliquotaReal;

            decimal valorCofins;
            decimal valorBaseCofins;
            decimal aliquotaRealCofins;

            foreach (ITENSPEDIDO el in itens)
            {
                valor = 0m;
                valorBase = 0m;
                aliquotaReal = 0m;
                valorCofins = 0m;
                valorBaseCofins = 0m;
                aliquotaRealCofins = 0m;

                // Seleciona os dados
                produto = SelecionarProduto(el);

                // As for NFC-e, a missing situation falls back to "07" and leaves the numeric
                // fields null.
                string valCSTPIS = "07";
                if (!string.IsNullOrEmpty(produto.SITUACAOTRIBUTARIAPIS))
                {
                    valCSTPIS = produto.SITUACAOTRIBUTARIAPIS;
                }

                // Preenche os dados validados e consistidos para a NFC-e
                el.ITEMPEDIDOFISCAL.PISSITTRIBUTARIA = valCSTPIS;
                el.ITEMPEDIDOFISCAL.PISVALBASECALC = null;
                el.ITEMPEDIDOFISCAL.PISPERC = null;
                el.ITEMPEDIDOFISCAL.PISQTDBASECALC = null;
                el.ITEMPEDIDOFISCAL.PISVALALIQ = null;
                el.ITEMPEDIDOFISCAL.PISVAL = null;

                // 05 joins 01 and 02 here, so SAT items with CST 05 get a percentage PIS that the
                // NFC-e routine would leave null.
                if (valCSTPIS == "01" || valCSTPIS == "02" || valCSTPIS == "05")
                {
                    valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                    aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 2);

                    valor = FormatacaoHelper.Truncar(valorBase * (aliquotaReal / 100m), 2);

                    el.ITEMPEDIDOFISCAL.PISVALBASECALC = valorBase;
                    el.ITEMPEDIDOFISCAL.PISPERC = aliquotaReal;
                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }
                else if (valCSTPIS == "03")
                {
                    // Per-unit PIS: quantity and rate truncated to 4 places, value to 2.
                    valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                    aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 4);

                    valor = FormatacaoHelper.Truncar(valorBase * aliquotaReal, 2);

                    el.ITEMPEDIDOFISCAL.PISQTDBASECALC = valorBase;
                    el.ITEMPEDIDOFISCAL.PISVALALIQ = aliquotaReal;
                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }
                else if (valCSTPIS == "99")
                {
                    // Only CST 99 reaches this choice in SAT; a CST of 49 matches no branch and
                    // its PIS fields stay null.
                    if (produto.TIPOALIQUOTAPIS == "P")
                    {
                        valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                        aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 2);

                        valor = FormatacaoHelper.Truncar(valorBase * (aliquotaReal / 100m), 2);

                        el.ITEMPEDIDOFISCAL.PISVALBASECALC = valorBase;
                        el.ITEMPEDIDOFISCAL.PISPERC = aliquotaReal;
                    }
                    else if (produto.TIPOALIQUOTAPIS == "V")
                    {
                        valorBase = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                        aliquotaReal = FormatacaoHelper.Truncar(produto.ALIQUOTAPIS.ToDecimal(), 4);

                        valor = FormatacaoHelper.Truncar(valorBase * aliquotaReal, 2);

                        el.ITEMPEDIDOFISCAL.PISQTDBASECALC = valorBase;
                        el.ITEMPEDIDOFISCAL.PISVALALIQ = aliquotaReal;
                    }

                    el.ITEMPEDIDOFISCAL.PISVAL = valor;
                }

                // COFINS mirrors the SAT PIS rules above.
                string valCSTCOFINS = "07";
                if (!string.IsNullOrEmpty(produto.SITUACAOTRIBUTARIACOFINS))
                {
                    valCSTCOFINS = produto.SITUACAOTRIBUTARIACOFINS;
                }

                // Preenche os dados validados e consistidos para a NFC-e
                el.ITEMPEDIDOFISCAL.COFINSSITTRIBUTARIA = valCSTCOFINS;
                el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = null;
                el.ITEMPEDIDOFISCAL.COFINSPERC = null;
                el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = null;
                el.ITEMPEDIDOFISCAL.COFINSVALALIQ = null;
                el.ITEMPEDIDOFISCAL.COFINSVAL = null;

                // As for PIS, CST 05 is calculated as a percentage on the gross value.
                if (valCSTCOFINS == "01" || valCSTCOFINS == "02" || valCSTCOFINS == "05")
                {
                    valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                    aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 2);

                    valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * (aliquotaRealCofins / 100m), 2);

                    el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = valorBaseCofins;
                    el.ITEMPEDIDOFISCAL.COFINSPERC = aliquotaRealCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
                else if (valCSTCOFINS == "03")
                {
                    // Per-unit COFINS with 4-place quantity and rate.
                    valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                    aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 4);

                    valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * aliquotaRealCofins, 2);

                    el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = valorBaseCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVALALIQ = aliquotaRealCofins;
                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
                else if (valCSTCOFINS == "99")
                {
                    // Only CST 99 selects by rate type; 49 leaves COFINS null in SAT.
                    if (produto.TIPOALIQUOTACOFINS == "P")
                    {
                        valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.VALORBRUTO, 2);
                        aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 2);

                        valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * (aliquotaRealCofins / 100m), 2);

                        el.ITEMPEDIDOFISCAL.COFINSVALBASECALC = valorBaseCofins;
                        el.ITEMPEDIDOFISCAL.COFINSPERC = aliquotaRealCofins;
                    }
                    else if (produto.TIPOALIQUOTACOFINS == "V")
                    {
                        valorBaseCofins = FormatacaoHelper.Truncar(el.ITEMPEDIDOFISCAL.QUANTIDADE, 4);
                        aliquotaRealCofins = FormatacaoHelper.Truncar(produto.ALIQUOTACOFINS.ToDecimal(), 4);

                        valorCofins = FormatacaoHelper.Truncar(valorBaseCofins * aliquotaRealCofins, 2);

                        el.ITEMPEDIDOFISCAL.COFINSQTDBASECALC = valorBaseCofins;
                        el.ITEMPEDIDOFISCAL.COFINSVALALIQ = aliquotaRealCofins;
                    }
                    el.ITEMPEDIDOFISCAL.COFINSVAL = valorCofins;
                }
            }
        }
        #endregion

        /// <summary>
        /// Efetia soma dos itens.
        /// </summary>
        /// <returns></returns>
        public decimal SomarBaseCalculoIcms(int codigoPedido)
        {
            // Sums the ICMS base over the same items that SelecionarItens returns; the nullable
            // sum is converted with ToDecimal.
            return SelecionarItens(codigoPedido).Sum(r => r.ITEMPEDIDOFISCAL.ICMSVALBASECALC).ToDecimal();
        }

        #region Valor do item
        /// <summary>
        /// Builds or updates an item's fiscal row from its stored values plus an optional extra
        /// amount passed down from a parent element.
        /// </summary>
        private void CalcularValorItem(ElementoItemPedidoViewModel elto, decimal? acrescimosDiversos)
        {
            decimal qtdeFracionada = 0m;
            decimal valorTotal = 0m;
            decimal valorUnitario = 0m;

            // Seleciona os itens
            ITENSPEDIDO item = this.Db.ITENSPEDIDO
                .Where(r => r.CODIGO == elto.CodigoItemPedido)
                .FirstOrDefault();

            // Valores arredondamento usado para gravar na tabela ITENSPEDIDO (banco MARKER)
            qtdeFracionada = FormatacaoHelper.Truncar(item.QUANTIDADE.GetValueOrDefault(), 4);
            valorTotal = FormatacaoHelper.Truncar(item.ValorTotalComComplementos + acrescimosDiversos.ToDecimal(), 2);

            // For per-kg products whose total is unchanged, the stored unit price is kept.
            // Otherwise the unit price is derived from total / quantity, truncated to 4 places.
            // Example: 10.00 / 3 gives 3.3333.
            if (item.ValorTotal == valorTotal &&
                item.PRODUTODETALHE.PRODUTOS.ITEMPORKG == "S")
            {
                valorUnitario = item.VALORUNITARIO.ToDecimal();
            }
            else
            {
                valorUnitario = FormatacaoHelper.Truncar(valorTotal / qtdeFracionada, 4);
            }

            // Creates the fiscal row when the item has none, using the item's CODIGO as its key,
            // and adds it to the context.
            if (item.ITEMPEDIDOFISCAL == null)
            {
                item.ITEMPEDIDOFISCAL = new ITEMPEDIDOFISCAL
                {
                    CODIGO = item.CODIGO
                };
                this.Db.ITEMPEDIDOFISCAL.Add(item.ITEMPEDIDOFISCAL);
            }

            item.ITEMPEDIDOFISCAL.QUANTIDADE = qtdeFracionada;
            item.ITEMPEDIDOFISCAL.VALORBRUTO = valorTotal;
            item.ITEMPEDIDOFISCAL.VALORUNITARIO = valorUnitario;
            // The net value starts equal to the gross value; CalcularRateio later replaces it with
            // the value after rateio.
            item.ITEMPEDIDOFISCAL.VALORLIQUIDO = valorTotal;
        }

        /// <summary>
        /// Splits a parent's amount across its children. Each child gets the amount / count
        /// truncated to 2 places, and the last child takes the remainder so the shares add up
        /// exactly. Example: 10.00 over 3 gives 3.33, 3.33 and 3.34.
        /// </summary>
        private void CalcularValorFilhos(List<ElementoItemPedidoViewModel> eltos, decimal? totalAcrescimos)
        {
            int pos = 0;
            int total = 1;
            decimal acrescimoTotalizado = 0m;
            decimal calcularRateioFilho = 0m;

            // Count stays 1 for an empty list, which avoids dividing by zero; the loop then does
            // nothing.
            if (eltos.Count > 0)
            {
                total = eltos.Count;
            }
            calcularRateioFilho = FormatacaoHelper.Truncar(totalAcrescimos.ToDecimal() / total, 2);

            foreach (ElementoItemPedidoViewModel el in eltos)
            {
                pos++;

                if (pos == total)
                {
                    calcularRateioFilho = totalAcrescimos.ToDecimal() - acrescimoTotalizado;
                }

                CalcularValorItem(el, calcularRateioFilho);
                acrescimoTotalizado += calcularRateioFilho;
            }
        }

        /// <summary>
        /// Walks the order's item groups from PedidoComumService. It builds fiscal rows for
        /// elements that issue a fiscal note and passes the value of the other elements down to
        /// their children.
        /// </summary>
        private ExecutionResponse CalcularValor(int codigoPedido)
        {
            ExecutionResponse resposta = null;
            decimal? totalAcrescimos = null;

            try
            {
                // Seleciona itens do pedido
                List<GrupoItemPedidoViewModel> elts = this.srvPedidoPedidoComum.SelecionarGrupamentoItens(codigoPedido);

                foreach (GrupoItemPedidoViewModel item in elts)
                {
                    // Reset for each group so one group's amount never reaches another group's
                    // children.
                    totalAcrescimos = null;
                    // An element that issues a note gets its own fiscal row with no extra amount.
                    // Otherwise the element gets no fiscal row, and its total with complements
                    // becomes the amount spread over its children.
                    if (item.Elemento.EmiteNotaFiscal)
                    {
                        CalcularValorItem(item.Elemento, null);
                    }
                    else
                    {
                        ITENSPEDIDO itens = this.Db.ITENSPEDIDO
                            .Where(r => r.CODIGO == item.Elemento.CodigoItemPedido)
                            .FirstOrDefault();

                        if (itens != null)
                        {
                            totalAcrescimos = itens.ValorTotalComComplementos;
                        }
                    }

                    // Envia Itens do id
                    if (item.Elemento.ConsideraFilhos)
                    {
                        CalcularValorFilhos(item.Filhos, totalAcrescimos);
                    }
                }

                // Saves all fiscal rows created or updated in this pass at once.
                Db.SaveChanges();

                resposta = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                // Failures are reported with the innermost exception message and nothing is
                // thrown.
                resposta = new ExecutionResponse(false, ex.GetInnerMostExceptionMessage());
            }

            return resposta;
        }
        #endregion

        /// <summary>
        /// Reruns CalcularImpostos for the order behind an NFC-e and records the rerun in the
        /// general log.
        /// </summary>
        public IExecutionResponse Recalcular(long codigoNfce, int? codigoUsuario, ModelosDocumentoFiscal modeloDoc)
        {
            IExecutionResponse resposta = null;
            StringBuilder observacao = new StringBuilder();

            try
            {
                NFCE nfce = Db.NFCE.Where(r => r.CODIGO == codigoNfce).FirstOrDefault();
                // An unknown NFC-e code returns failure before any calculation.
                if (nfce == null)
                {
                    resposta = new ExecutionResponse(false, string.Format("NFC-e {0} não localizada!", codigoNfce));
                    return resposta;
                }

                // The tax result is kept, but the log entry below is written whether the
                // calculation succeeded or not.
                resposta = CalcularImpostos(nfce.PEDIDO, modeloDoc);

                observacao.Append(string.Format("Rotina de recálculo do Pedido {0} para reenvio da NFC-e nro {1}, série {2}.", nfce.PEDIDO, nfce.NUMERO, nfce.SERIE));

                // A failed log write replaces the calculation's response. Otherwise the method
                // returns the CalcularImpostos result.
                IExecutionResponse respLog = srvLogGeral.Salvar("Pedido", nfce.PEDIDO, observacao.ToString(), codigoUsuario);
                if (!respLog.Success)
                {
                    resposta = respLog;
                    return resposta;
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged and returned as a failed response with the
                // innermost message.
                Logger?.WriteException(ex);
                resposta = new ExecutionResponse(false, "Erro ao recalcular nota: " + ex.GetInnerMostExceptionMessage());
            }

            return resposta;
        }
    }
}

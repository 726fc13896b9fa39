/*
 * Reads and writes the recipient document stored on an order for its fiscal note, checks an
 * order's items before it is closed, and finds and applies promotions to order items.
 * SelecionarDocumentos and AtualizarDocumentos read and write the same two order columns, casting
 * the document type between enum and short. For promotions, VerificarAplicarPromocaoItemPedido
 * screens a new item and takes either a supplied promotion link or the one
 * RetornaPromocaoAtivaItemPedido finds for the current weekday, minute and sales channel. It then
 * rewrites the item's unit price and name and saves at once. Each public method catches exceptions
 * and returns them inside a response object instead of throwing.
 */
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CALVONO.Common;
using Consumer.ServiceAbstractions;
using CALVONO.Consumer.Data;
using CALVONO.Common.Fiscal;
using DeliveryIntegration.Service.Keeta;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.Resources.Services;
using System.Data.SqlClient;
using System.Dynamic;
using Consumer.PaymentHub.Provider;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// Builds the fiscal-note identification from the order: the ICMS exemption flag, whether
        /// it is a home delivery, and the recipient document. CONTATOS is loaded eagerly but none
        /// of its data is read here.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<IdentificacaoNota> SelecionarDocumentos(int codigoPedido)
        {
            try
            {
                var pedido = Db.PEDIDOS
                            .Include(i => i.DELIVERY)
                            .Include(i => i.CONTATOS)
                            .FirstOrDefault(r => r.CODIGO == codigoPedido);

                var identificacaoNota = new IdentificacaoNota
                {
                    IcmsDesonDiminuiValorNF = pedido.ICMSDESONDIMINUIVALORNF
                };

                // Orders with no delivery record, or with any other delivery type, keep
                // EntregaDomicilio at its default.
                if (pedido.DELIVERY != null)
                {
                    if (pedido.DELIVERY.CODIGOTIPOENTREGA == (int)CALVONO.Common.EntregaTipos.DeliveryEntregarNoEndereco)
                        identificacaoNota.EntregaDomicilio = true;
                }

                // The number is copied only together with a stored type, so a number saved without
                // a type comes back as NaoInformado with no number.
                if (pedido.TIPODOCUMENTODESTINATARIO.HasValue)
                {
                    identificacaoNota.TipoDocumento = (TiposDocumentoDestinatario)pedido.TIPODOCUMENTODESTINATARIO;
                    identificacaoNota.NumeroDocumento = pedido.NUMERODOCUMENTODESTINATARIO;
                }
                else
                {
                    identificacaoNota.TipoDocumento = TiposDocumentoDestinatario.NaoInformado;
                }

                return new Consumer.CommonObjects.Responses.SingleResponse<IdentificacaoNota>(identificacaoNota);
            }
            catch (Exception ex)
            {
				// The failure is logged only when a logger is set, and is always returned inside
				// the response rather than rethrown.
				Logger?.WriteException(ex);
                return new Consumer.CommonObjects.Responses.SingleResponse<IdentificacaoNota>(ex);
            }
        }

        /// <summary>
        /// Overwrites the order's document type and number with those in param. The response starts
        /// as a failure and turns into success only once SaveChanges returns.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse AtualizarDocumentos(int codigoPedido, IdentificacaoNota param)
        {
            var response = new Consumer.CommonObjects.Responses.ExecutionResponse()
                {
                    Success = false
                };
            try
            {
                var pedido = Db.PEDIDOS.FirstOrDefault(r => r.CODIGO == codigoPedido);
                
                // The enum goes through int to short to fit the column, and SelecionarDocumentos
                // casts it back the same way.
                pedido.TIPODOCUMENTODESTINATARIO = (short)(int)param.TipoDocumento;
                pedido.NUMERODOCUMENTODESTINATARIO = param.NumeroDocumento;
                
                // Marking the entity Modified makes Entity Framework write every column of the
                // order, not only the two set above.
                Db.Entry(pedido).State = EntityState.Modified;
                Db.SaveChanges();

                response.Success = true;
            }
            catch (Exception ex)
            {
				Logger?.WriteException(ex);
                // The response is replaced so its message carries the resource text followed by
                // the innermost exception message.
                response = new Consumer.CommonObjects.Responses.ExecutionResponse(false, $"{PedidoServiceRes.ErroSalvarDocumentosPedido} {ex.GetInnerMostExceptionMessage()}");
            }
            return response;
        }

        /// <summary>
        /// Collects every rule the order breaks instead of stopping at the first, so the caller
        /// gets all messages together. Complement items are left out of all three checks.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse ValidarItensPedidoParaFechamento(int codigoPedido)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse response;
            
            var msgs = new List<string>();

            try
            {
                var itens = Db.ITENSPEDIDO.ListarPorPedido(codigoPedido).Where(i => i.CODIGOITEMPEDIDOTIPO != (short)PedidoItemTipos.Complemento);

                // Soma dos itens igual a zero (não faz sentido fechar o pedido)
                var sumQtd = (itens.Count() > 0) ? itens.Sum(i => i.QUANTIDADE ?? 0) : 0;
                // A null quantity counts as zero. For example, items with quantities 0 and null
                // sum to 0, and the order is rejected.
                if (sumQtd == 0)
                {
                    msgs.Add(PedidoServiceRes.PedidoComSomaTotalItensIgualZero);
                }

                // Itens de Combos sem Itens vinculados
                if (itens.Where(i => i.CODIGOITEMPEDIDOTIPO == (short)PedidoItemTipos.Combo && i.ITENSPEDIDOFILHOS.Where(f => f.DATADELETE == null).Count() == 0).Count() > 0)
                {
                    // A combo counts as empty when every one of its children has DATADELETE set,
                    // because soft-deleted children are not counted.
                    msgs.Add(PedidoServiceRes.PedidoComCombosSemItens);
                }

                // Itens de produtos fracionados sem Itens vinculados
                if (itens.Where(i => i.CODIGOITEMPEDIDOTIPO == (short)PedidoItemTipos.Fracionado && i.ITENSPEDIDOFILHOS.Where(f => f.DATADELETE == null).Count() == 0).Count() > 0)
                {
                    // Same rule as for combos, applied to fractional products such as split
                    // pizzas.
                    msgs.Add(PedidoServiceRes.PedidoComProdutosFracionadosSemItens);
                }

                // No messages gives a default response. Otherwise it is a failure carrying all
                // collected messages.
                if (msgs.Count == 0)
                {
                    response = new Consumer.CommonObjects.Responses.ExecutionResponse();
                }
                else
                {
                    response = new Consumer.CommonObjects.Responses.ExecutionResponse(false);
                    response.ErrorMessages = msgs;
                }
            }
            catch (Exception ex)
            {
                // Unlike the two methods above, this catch does not log the exception.
                response = new Consumer.CommonObjects.Responses.ExecutionResponse(false, $"{PedidoServiceRes.ErroAoChecarItensDoPedido} {ex.GetInnerMostExceptionMessage()}");
            }

            return response;
        }

        /// <summary>
        /// Decides whether the child product details of a fractional item can share an item-free
        /// promotion. It returns false for an empty list, and otherwise requires every child to
        /// have exactly one active promotion link, with either a single promotion or a single
        /// promotional value across them.
        /// </summary>
        private bool VerificaAplicabilidadePromocaoItemGratisItemPedidoFracionado(IEnumerable<PRODUTODETALHE> allProdutoDetalheItemFilhos)
        {
            //VERIFICAR SE TODOS OS ITENSPEDIDO FILHOS TEM PROMOÇÃO VINCULADA E ELAS DEVEM SER IGUAIS
            var allProdutoDetalheItemFilhosId = allProdutoDetalheItemFilhos.Select(i => i.CODIGO).ToList();
            if (allProdutoDetalheItemFilhosId != null && allProdutoDetalheItemFilhosId.Count() > 0)
            {
                // Only links that are not deleted, whose promotion is not deleted and has status
                // "Ativa", are considered.
                var promocaoProdutoDetalhes = Db.PROMOCAOPRODUTODETALHE
                                                .Where(pd => allProdutoDetalheItemFilhosId.Contains(pd.CODIGOPRODUTODETALHE) && pd.DATADELETE == null
                                                        && pd.PROMOCAO.DATADELETE == null && pd.PROMOCAO.STATUS == "Ativa");
                //A PROMOÇÃO DE TODOS OS ITENSPEDIDO FILHOS PRECISA SER O MESMO
                if (!promocaoProdutoDetalhes.Select(p => p.CODIGOPROMOCAO).AllEqual())
                {
                    //OU O VALOR QUE DEVERÁ SER DESCONTADO DE TODOS OS ITENS PEDIDO SEJA O MESMO PARA PERMITIR ESBOÇO DE AJUSTE
                    if (!promocaoProdutoDetalhes.Select(p => p.VALORQTDPROMOCIONAL).AllEqual())
                    {
                        // Reached only when the links point to different promotions and also
                        // differ in VALORQTDPROMOCIONAL. For example, two flavors in promotions 5
                        // and 7 that both carry value 10 pass this check.
                        return false;
                    }
                }
                promocaoProdutoDetalhes.ToList();
                //TODOS OS ID's DE PRODUTOSDETALHE QUE TIVEREM PROMOÇÃO CADASTRADA DEVEM SER IGUAL A QTDE DE PRODUTOSDETALH'S RECEBIDOS TBM
                if (promocaoProdutoDetalhes?.Count() != allProdutoDetalheItemFilhosId?.Count()) return false;
            }
            else return false;

            // Getting here needs one link per child. With three flavors and only two linked, the
            // counts are 2 and 3, so false is returned above.
            return true;
        }

        /// <summary>
        /// Finds the promotion link for a product detail that is valid right now. It returns null
        /// when no promotion matches.
        /// </summary>
        private PROMOCAOPRODUTODETALHE RetornaPromocaoAtivaItemPedido(PRODUTODETALHE produtoDetalhe, int origemItem)
        {
            // DayOfWeek numbers Sunday as 0, so DIASEMANA in the agenda must use the same
            // numbering.
            var diaSemana = (int)DateTime.Now.DayOfWeek;
            var now = DateTime.Now;
            // Seconds are dropped and both agenda bounds are inclusive. At 14:00:45 the time
            // becomes 14:00, so a slot ending at 14:00 still matches.
            var hora = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).TimeOfDay;
            //BUSCA DE PROMOÇÕES QUE TENHA AGENDA PARA O CONTEXTO DE TODOS
            System.Linq.Expressions.Expression<Func<PROMOCAO, bool>> predicate = p => p.STATUS == "Ativa"
                                                                                    &&
                                                                                    p.DATADELETE == null
                                                                                    &&
                                                                                    p.PROMOCAOPRODUTODETALHE
                                                                                     .Any(pd => pd.CODIGOPRODUTODETALHE == produtoDetalhe.CODIGO && pd.DATADELETE == null)
                                                                                    &&
                                                                                    p.PROMOCAOAGENDA
                                                                                     .Any(pa => pa.DIASEMANA == diaSemana && pa.HORAINICIO <= hora && pa.HORAFIM >= hora && pa.DATADELETE == null);
			
			// Each known origin adds its own channel flag to the filter. An origin not listed here
			// adds no channel filter, so promotions from any channel can match.
			switch (origemItem)
			{
				case (short)ItemOrigemEnum.Desktop:
					predicate = predicate.And(p => p.DESKTOP == true); break;
				case (short)ItemOrigemEnum.Totem:
					predicate = predicate.And(p => p.TOTEM == true); break;
				case (short)ItemOrigemEnum.ComandaMobile:
					predicate = predicate.And(p => p.COMANDAMOBILE == true); break;
				case (short)ItemOrigemEnum.CardapioDigital:
					predicate = predicate.And(p => p.CARDAPIODIGITAL == true); break;
				case (short)ItemOrigemEnum.MeldaNia:
				// Both channels read the same MELDANIA flag.
				case (short)ItemOrigemEnum.MeldaNiaDelivery:
					predicate = predicate.And(p => p.MELDANIA == true); break;
			}

			// When several promotions match, the one inserted most recently wins.
			var promocao = Db.PROMOCAO.Where(predicate).OrderByDescending(p => p.DATAINSERT).FirstOrDefault();

            if (promocao == null) return null;
            // Returns the chosen promotion's link for this product detail, whose TIPO and
            // VALORQTDPROMOCIONAL drive the pricing in VerificarAplicarPromocaoItemPedido.
            var promocaoPD = promocao.PROMOCAOPRODUTODETALHE.FirstOrDefault(pd => pd.CODIGOPRODUTODETALHE == produtoDetalhe.CODIGO);
            return promocaoPD;
        }

        /// <summary>
        /// Applies at most one promotion to a newly added item and saves the new price. The result
        /// is success whenever no exception occurs and the item qualifies, even if no price
        /// changed. The message tells which outcome happened.
        /// </summary>
        private Consumer.CommonObjects.Responses.ExecutionResponse VerificarAplicarPromocaoItemPedido(int codigoPedido, ITENSPEDIDO novoItem, PRODUTODETALHE produtoDetalhe, PROMOCAOPRODUTODETALHE promocaoProdutoDetahe = null)
        {
            Consumer.CommonObjects.Responses.ExecutionResponse retorno = null;
            bool tipoItemAplicavelPromocao = false;
            string promocaoMsg = null;
            
            try
            {
	            // Truncated to the minute, the same way as in RetornaPromocaoAtivaItemPedido, so
	            // both use the same agenda window.
	            var diaSemana = (int)DateTime.Now.DayOfWeek;
                var now = DateTime.Now;
                now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                var hora = now.TimeOfDay;
                // An item qualifies only with a positive quantity and price, when it is neither a
                // combo component nor a complement, when it is a common or sized product, and when
                // it has some active link. That link check ignores agenda and channel, which are
                // applied in the lookup below.
                if (novoItem.QUANTIDADE > 0 && novoItem.VALORUNITARIO > 0 &&
                    (novoItem.CODIGOITEMPEDIDOTIPO != (short)PedidoItemTipos.ItemCombo && novoItem.CODIGOITEMPEDIDOTIPO != (short)PedidoItemTipos.Complemento) &&
                    (produtoDetalhe.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.ProdutoTamanho || produtoDetalhe.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.ProdutoComum)
                    &&
                    Db.PROMOCAOPRODUTODETALHE.Any(r => r.CODIGOPRODUTODETALHE == produtoDetalhe.CODIGO && r.DATADELETE == null
                                                    && r.PROMOCAO.STATUS == "Ativa" && r.PROMOCAO.DATADELETE == null)
                )
                {
                    tipoItemAplicavelPromocao = true;
                }

                if (!tipoItemAplicavelPromocao)
                {
                    retorno = new Consumer.CommonObjects.Responses.ExecutionResponse(false, PedidoServiceRes.PromocaoNaoAplicavelParaEsteItem);
                    return retorno;
                }

                // A link supplied by the caller skips the channel and agenda lookup entirely.
                var promocaoPD = promocaoProdutoDetahe ?? RetornaPromocaoAtivaItemPedido(produtoDetalhe, novoItem.CODIGOPEDIDOORIGEM);

                if (promocaoPD == null)
                {
                    retorno = new Consumer.CommonObjects.Responses.ExecutionResponse(false, PedidoServiceRes.ProdutoNaoPossuiPromocaoVinculada);
                    return retorno;
                }

                //BUSCA AGENDA DA PROMOÇÃO CONFORME DIA DA SEMANA
                var promoAgenda = promocaoPD.PROMOCAO.PROMOCAOAGENDA.FirstOrDefault(pa => pa.DIASEMANA == diaSemana && pa.HORAINICIO <= hora && pa.HORAFIM >= hora);

                //VERIFICAR TIPO PROMOÇÃO E FPARTIR DAÍ, DEVE CHAMAR O MÉTODO RESPONSÁVEL
                var tipoPromocao = promocaoPD.TIPO.FromDescription<TiposPromocao>();
                
                // TIPO is stored as text and mapped to the enum through its description. At most
                // one of the three branches below can run.
                if (tipoPromocao == TiposPromocao.Desconto)
                {
                    if (novoItem.QUANTIDADE > 0 && novoItem.VALORUNITARIO > 0 && promocaoPD.VALORQTDPROMOCIONAL > 0)
                    {
                        // VALORQTDPROMOCIONAL is a percentage here. For example, 19.99 at 15%
                        // gives 19.99 - 2.9985 = 16.9915, which rounds to 16.99.
                        novoItem.VALORUNITARIO -= (novoItem.VALORUNITARIO * promocaoPD.VALORQTDPROMOCIONAL / 100);
                        novoItem.VALORUNITARIO = Math.Round((decimal)novoItem.VALORUNITARIO, 2, MidpointRounding.AwayFromZero);

                        // A discount of 100% or more would leave zero or less, so the price is
                        // floored at 0.01.
                        if (novoItem.VALORUNITARIO <= 0) novoItem.VALORUNITARIO = (decimal)0.01;
                        
                        // The suffix marks the item as promotional. Each applying branch also
                        // links the promotion to the item and saves immediately.
                        novoItem.NOMEPRODUTO += " (promo)";
                        novoItem.PROMOCAO.Add(promocaoPD.PROMOCAO);
                        
                        //UPDATE VALOR ITEM PEDIDO
                        Db.Entry(novoItem).State = EntityState.Modified;
                        Db.SaveChanges();
                        promocaoMsg = PedidoServiceRes.DescontoAplicadoComSucesso;
                    }
                }

                // For a fixed-value promotion, VALORQTDPROMOCIONAL replaces the unit price
                // outright, whatever the original price was.
                if (tipoPromocao == TiposPromocao.ValorFixo)
                {
                    if (novoItem.QUANTIDADE > 0 && novoItem.VALORUNITARIO > 0 && promocaoPD.VALORQTDPROMOCIONAL > 0)
                    {
                        novoItem.VALORUNITARIO = promocaoPD.VALORQTDPROMOCIONAL;
                        if (novoItem.VALORUNITARIO <= 0) novoItem.VALORUNITARIO = (decimal)0.01;

                        novoItem.NOMEPRODUTO += " (promo)";
                        novoItem.PROMOCAO.Add(promocaoPD.PROMOCAO);
                        
                        //UPDATE VALOR ITEM PEDIDO
                        Db.Entry(novoItem).State = EntityState.Modified;
                        Db.SaveChanges();
                        promocaoMsg = PedidoServiceRes.DescontoAplicadoComSucesso;
                    }
                }

                // For item-free promotions, VALORQTDPROMOCIONAL is the number of earlier matching
                // items that earns a free one.
                if (tipoPromocao == TiposPromocao.ItemGratis)
                {
                    if (novoItem.QUANTIDADE > 0 && novoItem.VALORUNITARIO > 0)
                    {
                        IEnumerable<ITENSPEDIDO> itensPedido = new List<ITENSPEDIDO>();
                        //SI-41635 - ITEM GRATIS EM PIZZA FRACIONADA
                        //SUBTOTAL ZERADO, FRACIONADO E AS SUAS OPÇÕES PARA O SABOR SELECIONADO NÃO TEM PROMO ITEM GRÁTIS (ZERADA TBM)
                        if (novoItem.ITEMPEDIDOPAI?.CODIGOITEMPEDIDOTIPO == (short)PedidoItemTipos.Fracionado && novoItem.ITEMPEDIDOPAI?.QUANTIDADE == 0)
                        {
                            // A fractional parent with quantity 0 is the split-pizza case. Earlier
                            // items are then gathered by size and promotion instead of by exact
                            // product detail.
                            itensPedido = Db.ITENSPEDIDO.ListarItensAnterioresParaPromocaoItemGratisFracionado(codigoPedido,
                                novoItem.CODIGO, novoItem.PRODUTODETALHE.CODIGOPRODUTOTAMANHO, promocaoPD.CODIGOPROMOCAO,
                                promocaoPD.VALORQTDPROMOCIONAL);
                        }
                        else itensPedido = Db.ITENSPEDIDO.ListarItensAnterioresParaPromocaoItemGratis(codigoPedido,
                                                    promocaoPD.CODIGOPRODUTODETALHE);

                        // Only the weekday and time of day of each earlier item are compared with
                        // the current agenda window, not its calendar date. A missing
                        // DATAHORACADASTRO is read through GetValueOrDefault.
                        var qtdItensIguaisMesmoDia = itensPedido.Count(ip => 
                                                            (int) ip.DATAHORACADASTRO.GetValueOrDefault().DayOfWeek == diaSemana && 
                                                             ip.DATAHORACADASTRO.GetValueOrDefault().TimeOfDay <= promoAgenda.HORAFIM && 
                                                             ip.DATAHORACADASTRO.GetValueOrDefault().TimeOfDay >= promoAgenda.HORAINICIO);

                        var validaPromoItemGratis = promocaoPD.VALORQTDPROMOCIONAL.ToInt32();

                        // With a value of 3, three earlier items give 3 % 3 = 0 and this item
                        // becomes free, four do not, and six make the next one free again.
                        if (qtdItensIguaisMesmoDia > 0 && qtdItensIguaisMesmoDia % validaPromoItemGratis == 0)
                        {
                            //SI-40683 - FORÇAR O VALOR 0.01 CASO FOR NO PDV
                            novoItem.VALORUNITARIO = (decimal)0.01;
                            novoItem.NOMEPRODUTO += " (promo)";
                            novoItem.PROMOCAO.Add(promocaoPD.PROMOCAO);

                            //UPDATE VALOR ITEM PEDIDO
                            Db.Entry(novoItem).State = EntityState.Modified;
                            Db.SaveChanges();
                            promocaoMsg = PedidoServiceRes.ItemGratisAdicionadoComSucesso;
                        }
                    }
                }

                // Reaching this line without a price change still returns success, with the plain
                // verification message.
                if (promocaoMsg == null) promocaoMsg = PedidoServiceRes.VerificacaoRealizadaComSucesso;
                retorno = new Consumer.CommonObjects.Responses.ExecutionResponse(true, promocaoMsg);
            }
            catch (Exception ex)
            {
                // The exception is wrapped in the response without being logged.
                retorno = new Consumer.CommonObjects.Responses.ExecutionResponse(ex);
            }
            
            return retorno;
        }
    }
}

/*
 * Reads orders and builds search filters for them. CriarFiltroPesquisa turns a list of filter
 * items into one expression over PEDIDOS. The Selecionar methods load a single order through
 * Options.Unit.Pedido and map it into a different model each. Every public method wraps its work
 * in the same handlers: a ResponseException is logged and its own response is returned, and any
 * other exception is logged and wrapped in an error response. The view methods name their related
 * entities through select options before loading, and the summary runs its load through a retry
 * executor.
 */
using Consumer.Abstractions.RetryPattern;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird;
using Consumer.Services.Infra.Filters.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Abstractions.Data.Filters;
using Mapper = Consumer.Services.V20.Pedidos.Mappers.MapperPedido;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Common.Db;
using Consumer.Common.RetryPattern;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService : ServiceUnit, IPedidoService
    {


        #region Filter


        /// <summary>
        /// Builds the search predicate by turning each filter item into an expression for its
        /// column and joining the results with And. If the list is empty, or no item yields an
        /// expression, where is never assigned and null is returned.
        /// </summary>
        private Expression<Func<PEDIDOS, bool>> CriarFiltroPesquisa(List<IFilterItem> filtros)
        {
            Expression<Func<PEDIDOS, bool>>? where = null;
            // One expression builder is shared by every item in the loop.
            var colecaoExpressao = new PedidoExpressao();


            foreach (var itemFiltro in filtros)
            {
                Expression<Func<PEDIDOS, bool>>? expressao = null;
                // The first branch whose column matches is used, so each item adds at most one
                // expression. An item with an unknown column adds nothing. Two items on the same
                // column add two expressions, joined through And, and the second does not replace
                // the first. For example, [Status, NomeCliente] gives the Status expression And
                // the NomeCliente expression.
                if (itemFiltro.Column == PedidoColunas.Codigo)
                    expressao = colecaoExpressao.CriarCodigo(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.CodigoPersonalizado)
                    expressao = colecaoExpressao.CriarCodigoPersonalizado(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.CodigoColaborador)
                    expressao = colecaoExpressao.CriarCodigoColaborador(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.Status)
                    expressao = colecaoExpressao.CriarStatus(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.NomeCliente)
                    expressao = colecaoExpressao.CriarNomeCliente(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.Logradouro)
                    expressao = colecaoExpressao.CriarLogradouro(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.Bairro)
                    expressao = colecaoExpressao.CriarBairro(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.AbertoEm)
                    expressao = colecaoExpressao.CriarAbertoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.FechadoEm)
                    expressao = colecaoExpressao.CriarFechadoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.ExcluidoEm)
                    expressao = colecaoExpressao.CriarExcluidoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.PreparoPrevistoEm)
                    expressao = colecaoExpressao.CriarPreparoPrevistoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.PreparoIniciadoEm)
                    expressao = colecaoExpressao.CriarPreparoIniciadoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.SaiuEntregaEm)
                    expressao = colecaoExpressao.CriarSaiuEntregaEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.EntregaPrevistaEm)
                    expressao = colecaoExpressao.CriarEntregaPrevistaEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.EntregueEm)
                    expressao = colecaoExpressao.CriarEntregueEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.RetiradaPrevistaEm)
                    expressao = colecaoExpressao.CriarRetiradaPrevistaEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.RetiradoEm)
                    expressao = colecaoExpressao.CriarRetiradoEm(itemFiltro);
                else if (itemFiltro.Column == PedidoColunas.ProntoParaRetiradaEm)
                    expressao = colecaoExpressao.CriarProntoParaRetiradaEm(itemFiltro);

                // A builder may return null for an item, and that item is skipped instead of being
                // passed to And.
                if (expressao != null)
                    where = where.And(expressao);
            }

            return where;
        }
        #endregion


        #region Selecionar

        /// <summary>
        /// Loads the order through SelecionarValidacaoInternal and maps it to PedidoDto. Errors
        /// raised by that lookup come back through the handlers below.
        /// </summary>
        public SingleResponse<PedidoDto> Selecionar(int codPedido)
        {
            try
            {
                // Consulta do pedido
                var dbPedido = SelecionarValidacaoInternal(codPedido, false);
                // Mapping is inside the try, so a mapping failure also becomes an error response.
                return new SingleResponse<PedidoDto>(Mapper.Map(dbPedido));
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a prepared response. Converting it keeps its
                // content for the caller, instead of a generic wrapper around the exception.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoDto>();
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the full exception and returned as an error
                // response.
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoDto>(ex);
            }
        }

        /// <summary>
        /// Obtém o pedido em aberto pelo número
        /// </summary>
        /// <param name="numero"></param>
        /// <returns></returns>
        public SingleResponse<PedidoMobileModel> SelecionarNumeroAberto(int numero)
        {
            try
            {
                // Stays null when no open order has this number. The response then carries a null
                // model rather than an error.
                PedidoMobileModel? pedidoMobile = null;

                // The open-order lookup by number lives in the repository. Here only the mapping
                // and error handling happen.
                var dbPedido = Options.Unit.Pedido.SelecionarNumeroAberto(numero);

                if (dbPedido != null)
                {
                    pedidoMobile = Mapper.MapPedidoMobile(dbPedido);
                }

                return new SingleResponse<PedidoMobileModel>(pedidoMobile);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoMobileModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoMobileModel>(ex);
            }
        }
        /// <summary>
        /// Operação para obter a Visão do Pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public SingleResponse<PedidoVisaoModel> SelecionarVisao(int codPedido)
        {
            try
            {
                // Lists the related entities loaded with the order. MapPedidoVisao reads from
                // these, so each nested path, such as USUARIOCRIADOR.CONTATOS, must be listed
                // after its parent.
                var selectOptions = new EFSelectOptions<PEDIDOS>();
                selectOptions.Includes.Add(r => r.CONTATOS);
                selectOptions.Includes.Add(r => r.CONTATOSCOLABORADOR);
                selectOptions.Includes.Add(r => r.USUARIOCRIADOR);
                selectOptions.Includes.Add(r => r.USUARIOCRIADOR.CONTATOS);
                selectOptions.Includes.Add(r => r.DELIVERY);
                selectOptions.Includes.Add(r => r.DELIVERY.ENDERECODB);
                selectOptions.Includes.Add(r => r.PEDIDOGRUPOENTREGA);
                selectOptions.Includes.Add(r => r.PEDIDOCARDAPIO);

                // The order is only read and mapped, so it is loaded without change tracking.
                selectOptions.TrackEntity = false;

                var dbPedido = Options.Unit.Pedido.Find(codPedido, selectOptions);

                // A missing order is raised as DBKeyNotFoundException so that its own handler
                // below logs it.
                if (dbPedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                return new SingleResponse<PedidoVisaoModel>(Mapper.MapPedidoVisao(dbPedido));
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing key is logged as a plain error message rather than as a full
                // exception.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PedidoVisaoModel>(ex);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoVisaoModel>();
            }

            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoVisaoModel>(ex);
            }
        }

        /// <summary>
        /// Obtém apenas a origem do pedido. Foi utilizado por ser muito rápido, pois é validado como evento de paginação
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public SingleResponse<PedidoOrigens> SelecionarOrigemPedido(int codPedido)
        {
            try
            {
                // Loads without select options, so no related entities are requested; only a
                // column of the order row itself is needed.
                var dbPedido = Options.Unit.Pedido.Find(codPedido);

                if (dbPedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                // Casting the stored number to the enum does not check it: a value with no
                // matching member still comes back as that number.
                return new SingleResponse<PedidoOrigens>((PedidoOrigens)dbPedido.CODIGOPEDIDOORIGEM);
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PedidoOrigens>(ex);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoOrigens>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoOrigens>(ex);
            }
        }

        /// <summary>
        /// Operação para obter o Resumo do Pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public SingleResponse<PedidoResumoModel> SelecionarResumo(int codPedido)
        {
            try
            {
                // The retry settings: a fixed strategy built with 2 and a five-second interval.
                IRetryStrategy retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                // The Firebird detection strategy decides which exceptions from the lambda count
                // as errors worth retrying.
                IErrorDetectionStrategy errorDetectionStream = new FbErrorDetectionStrategy();
                RetryExecutor retryExecutor = new RetryExecutor(Logger);

                EFSelectOptions<PEDIDOS> selectopt = new(false);
                // The summary needs only the creating user, that user's contacts and the
                // collaborator contact, so fewer includes are listed than for the view.
                selectopt.Includes.Add(r => r.USUARIOCRIADOR);
                selectopt.Includes.Add(r => r.USUARIOCRIADOR.CONTATOS);
                selectopt.Includes.Add(r => r.CONTATOSCOLABORADOR);

                // The lookup, the not-found check and the mapping all run inside the lambda, so
                // one retried attempt repeats all three. This method has no separate
                // DBKeyNotFoundException handler, so a missing order reaches one of the general
                // handlers below.
                return new SingleResponse<PedidoResumoModel>(retryExecutor.Execute(retryStrategy, errorDetectionStream,
                    () =>
                    {
                        var dbPedido = Options.Unit.Pedido.Find(codPedido, selectopt);

                        if (dbPedido == null)
                            throw new DBKeyNotFoundException(codPedido);

                        return Mapper.MapPedidoResumo(dbPedido);
                    }));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoResumoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoResumoModel>(ex);
            }
        }

        /// <summary>
        /// Operação para obter a Visão e o Resumo do Pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public SingleResponse<PedidoVisaoResumoModel> SelecionarVisaoEResumo(int codPedido)
        {
            try
            {
                // Uses the same includes as SelecionarVisao, so one load feeds both MapPedidoVisao
                // and MapPedidoResumo. If either mapper starts reading a new relation, it has to
                // be added here too.
                var selectOptions = new EFSelectOptions<PEDIDOS>();
                selectOptions.Includes.Add(r => r.CONTATOS);
                selectOptions.Includes.Add(r => r.CONTATOSCOLABORADOR);
                selectOptions.Includes.Add(r => r.USUARIOCRIADOR);
                selectOptions.Includes.Add(r => r.USUARIOCRIADOR.CONTATOS);
                selectOptions.Includes.Add(r => r.DELIVERY);
                selectOptions.Includes.Add(r => r.DELIVERY.ENDERECODB);
                selectOptions.Includes.Add(r => r.PEDIDOGRUPOENTREGA);
                selectOptions.Includes.Add(r => r.PEDIDOCARDAPIO);

                selectOptions.TrackEntity = false;

                var dbPedido = Options.Unit.Pedido.Find(codPedido, selectOptions);

                if (dbPedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                // Both models are mapped from the same loaded entity, so the view and the summary
                // describe the same state of the order.
                var visao = Mapper.MapPedidoVisao(dbPedido);
                var resumo = Mapper.MapPedidoResumo(dbPedido);
                // A missing item total becomes 0, so the fallback total below always has a base
                // value.
                var valoresVenda = new ValolesVendaModel()
                {
                    QuantidadePessoas = dbPedido.QUANTIDADEPESSOAS,
                    ValorItens = dbPedido.VALORTOTALITENS ?? 0,
                };

                // Each optional amount is copied only when it is positive. Null or zero leaves the
                // model field null, and GetValueOrDefault later reads it as 0.
                if (dbPedido.TOTALSERVICO > 0 && dbPedido.TOTALSERVICO != null)
                    valoresVenda.ValorServico = dbPedido.TOTALSERVICO;

                // If VALORENTREGA is nullable, a null compares as not greater than zero, so it is
                // skipped like zero.
                if (dbPedido.VALORENTREGA > 0)
                    valoresVenda.ValorEntrega = dbPedido.VALORENTREGA;

                if (dbPedido.VALORIVA != null && dbPedido.VALORIVA > 0)
                    valoresVenda.ValorIva = dbPedido.VALORIVA;

                if (dbPedido.TOTALDESCONTO != null && dbPedido.TOTALDESCONTO > 0)
                    valoresVenda.ValorDesconto = dbPedido.TOTALDESCONTO;

                //    O desconto abaixo, será dividido entre o desconto acima e abaixo, portanto
                //    em todos os lugares que eu vou subtrair o valor do desconto com icms abaixo, eu subtraí da soma dos dois também.
                if (dbPedido.TOTALDESCONTOICMSDESON != null && dbPedido.TOTALDESCONTOICMSDESON > 0)
                    valoresVenda.ValorDescontoIcmsDeson = dbPedido.TOTALDESCONTOICMSDESON;

                // The stored total takes priority. Otherwise the total is items plus service,
                // delivery and IVA, minus both discounts. For example, items 100, service 10,
                // delivery 5, no IVA, discount 8 and ICMS deson discount 2 give 100 + 10 + 5 + 0 -
                // (8 + 2) = 105.
                if (dbPedido.VALORTOTAL.HasValue)
                    valoresVenda.ValorTotal = dbPedido.VALORTOTAL.Value;
                else
                    valoresVenda.ValorTotal = valoresVenda.ValorItens +
                    valoresVenda.ValorServico.GetValueOrDefault() + valoresVenda.ValorEntrega.GetValueOrDefault() +
                    valoresVenda.ValorIva.GetValueOrDefault() - (valoresVenda.ValorDesconto.GetValueOrDefault() +
                    valoresVenda.ValorDescontoIcmsDeson.GetValueOrDefault());

                // Returns the view, the summary and the sale values together in one response.
                return new SingleResponse<PedidoVisaoResumoModel>(new PedidoVisaoResumoModel()
                {
                    Visao = visao,
                    Resumo = resumo,
                    Valores = valoresVenda,
                });

            }
            catch (DBKeyNotFoundException ex)
            {
                // As in SelecionarVisao, a missing order is logged only by its message.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PedidoVisaoResumoModel>(ex);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PedidoVisaoResumoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoVisaoResumoModel>(ex);
            }
        }

        #endregion
    }
}

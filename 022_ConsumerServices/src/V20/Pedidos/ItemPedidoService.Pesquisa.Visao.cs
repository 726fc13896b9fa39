/*
 * Reads order items for display: a single item as a DTO, a single item as a view model, and all
 * items of an order grouped into view structures. The single view read retries once by hand after
 * a five-second pause. The order listing runs through a retry executor that refreshes the
 * connection between attempts. Each method turns a ResponseException into the response it carries
 * and any other exception into an exception response.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Abstractions.RetryPattern;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.Common.RetryPattern;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        public SingleResponse<PedidoItemDto> Selecionar(int codPedidoItem)
        {
            try
            {
                // SelecionarValidacaoInternal supplies the entity, and any ResponseException it
                // raises is passed back as its own response.
                return new SingleResponse<PedidoItemDto>(MapperItem.Map(SelecionarValidacaoInternal(codPedidoItem)));
            }
            catch (ResponseException responseException)
            {
                Logger?.WriteResponse(responseException.Response);
                return responseException.Response.ToSingleResponse<PedidoItemDto>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<PedidoItemDto>(exception);
            }
        }

        public SingleResponse<PedidoItemVisaoModel> SelecionarItemVisao(int codPedidoItem)
        {
            try
            {
                ITENSPEDIDO itemPedido;
                var options = new EFSelectOptions<ITENSPEDIDO>(false);
                try
                {
                    itemPedido = Options.Unit.PedidoItem.Find(codPedidoItem, options);
                }
                catch (Exception ex)
                {
                    Logger?.WriteException(ex);
                    // On any read error the thread blocks for five seconds and reads once more. A
                    // second failure is not caught here and reaches the outer handlers.
                    Task.Delay(TimeSpan.FromSeconds(5)).Wait();

                    itemPedido = Options.Unit.PedidoItem.Find(codPedidoItem, options);
                }

                if (itemPedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedidoItem));

                return new SingleResponse<PedidoItemVisaoModel>(MapperItem.MapPedidoItemVisao(itemPedido));
            }
            catch (ResponseException responseException)
            {
                Logger?.WriteResponse(responseException.Response);
                return responseException.Response.ToSingleResponse<PedidoItemVisaoModel>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<PedidoItemVisaoModel>(exception);
            }
        }

        public ListResponse<PedidoItemVisaoEstrutura> ListarItemVisaoEstrutura(int codPedido, SelecaoEstruturaParam param)
        {
            var inicio = DateTime.Now;

            // Declared outside the try so the retried lambda can assign it and the grouping step
            // can read it afterwards.
            IEnumerable<ITENSPEDIDO> itens = null;

            try
            {
                // ApenasAtivos and IgnorarItensServico come from the caller, and the other two
                // constructor flags are fixed at false.
                var filtroItem = new FiltroItem(param.ApenasAtivos, false, false);
                filtroItem.IgnorarItensServico = param.IgnorarItensServico;

                // Attempts are governed by a FixedStrategy built with 2 and five seconds, and
                // FbErrorDetectionStrategy decides which errors lead to a retry.
                var retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errorDetectionStrategy = new FbErrorDetectionStrategy();

                IRetryExecutor retryExecutor = new RetryExecutor(Logger);

                retryExecutor.Execute(retryStrategy, errorDetectionStrategy, operation: () =>
                {
                    itens = Options.Unit.PedidoItem.ListarPorPedido(codPedido, filtroItem);
                },
                onRetry: (ex, attempt) =>
                {
                    // Before each retry the connection is refreshed, so the next ListarPorPedido
                    // call runs on a refreshed connection.
                    Options.RefreshConnection();
                });

                // CriarEstruturaVisaoInternal groups the flat item list into structures, mapping
                // each entity through MapperItem.MapPedidoItemVisao.
                var resultado = CriarEstruturaVisaoInternal<PedidoItemVisaoEstrutura, PedidoItemVisaoGrupo, PedidoItemVisaoModel>(
                    itens, MapperItem.MapPedidoItemVisao);

                return new ListResponse<PedidoItemVisaoEstrutura>(resultado);
            }
            catch (ResponseException responseException)
            {
                Logger?.WriteResponse(responseException.Response);
                return responseException.Response.ToListResponse<PedidoItemVisaoEstrutura>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new ListResponse<PedidoItemVisaoEstrutura>(exception);
            }
            finally
            {
                var final = DateTime.Now;
                var tempo = (final - inicio);
            }
        }
    }
}

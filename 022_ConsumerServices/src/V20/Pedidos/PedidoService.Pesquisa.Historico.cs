/*
 * Runs the order lookups for the partial PedidoService: finding an order's type from its stored
 * number, a filtered order search, a list of open table and counter orders, and a customer's order
 * history. Each list method builds an EFSelectParam<PEDIDOS> by chaining conditions onto Filter
 * with And and setting Order, Take and Includes. It then passes the param to
 * Options.Unit.Pedido.Select and maps the returned entities to DTOs. Exceptions become error
 * responses: a ResponseException passes on its own Response, and anything else is wrapped whole.
 * Each is logged only when Logger is set. The two searches retry their select once after a
 * blocking five-second pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Business;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        /// <summary>
        /// Fetches the order's number record for codPedido and turns the number into a PedidosTipo
        /// through PedidoFuncoes.RetornarTipo.
        /// </summary>
        public SingleResponse<PedidosTipo> SelecionarTipo(int codPedido)
        {
            try
            {
                InfoPedidoNumero info = Options.Unit.Pedido.SelecionarNumero(codPedido);
                // A missing record is thrown as DBKeyNotFoundException with the code as its
                // message, so the first catch below logs it and wraps it in the response.
                if (info == null)
                {
                    throw new DBKeyNotFoundException(codPedido.ToString());
                }

                return new SingleResponse<PedidosTipo>(PedidoFuncoes.RetornarTipo(info.Numero));
            }
            catch (DBKeyNotFoundException e)
            {
                Logger?.WriteError(e.Message);
                return new SingleResponse<PedidosTipo>(e);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<PedidosTipo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<PedidosTipo>(e);
            }
        }

        /// <summary>
        /// Builds the filter in layers: period, then status, then type, then free filters. Every
        /// layer after the first is joined with And, so a row must match all the layers that were
        /// added.
        /// </summary>
        public ListResponse<PedidoDto> Pesquisar(PesquisaPedidoParam param)
        {
            ListResponse<PedidoDto> response;

            IEnumerable<PEDIDOS> entities = null;
            try
            {
                EFSelectParam<PEDIDOS> efParam = new EFSelectParam<PEDIDOS>();
                if (param.Periodo != null)
                {
                    // Both period bounds are inclusive, and the lambda captures param, so the
                    // dates are read when the query runs.
                    efParam.Filter = r => r.DATAABERTURA >= param.Periodo.Inicio && r.DATAABERTURA <= param.Periodo.Termino;
                }

                // A Situacao value that matches no case adds no status condition.
                switch (param.Situacao)
                {
                    case SituacoesPedidoParam.Aberto:
                        efParam.Filter = efParam.Filter.And(r => r.DATADELETE == null);
                        break;
                    case SituacoesPedidoParam.Finalizado:
                        efParam.Filter = efParam.Filter.And(r => r.DATAFECHAMENTO == null && r.DATADELETE == null);
                        break;
                    case SituacoesPedidoParam.Fechado:
                        efParam.Filter = efParam.Filter.And(r => r.DATAFECHAMENTO != null);
                        break;
                    case SituacoesPedidoParam.Cancelado:
                        efParam.Filter = efParam.Filter.And(r => r.DATADELETE != null);
                        break;
                }

                if (param.Tipo.HasValue)
                {
                    // The enum's numeric value is compared against NUMERO. For Mesa it is a lower
                    // bound, and for Balcao and every other type it must be an exact match.
                    int numero = (int)param.Tipo.Value;

                    if (param.Tipo == PedidosTipo.Mesa)
                    {
                        // The tag checks use substring Contains, so any TAG that holds "M-NV" or
                        // "M-C" anywhere is excluded. PesquisarAtivos, by contrast, tests for an
                        // exact tag.
                        efParam.Filter = efParam.Filter.And(r => r.NUMERO >= numero && !r.TAG.Contains("M-NV") && !r.TAG.Contains("M-C"));
                    }
                    else if (param.Tipo == PedidosTipo.Balcao)
                    {
                        efParam.Filter = efParam.Filter.And(r => r.NUMERO == numero && !r.TAG.Contains("M-NV") && !r.TAG.Contains("M-C"));
                    }
                    else
                    {
                        efParam.Filter = efParam.Filter.And(r => r.NUMERO == numero);
                    }
                }

                // The ?. makes a null Filtros compare as false, so the block is skipped. A null
                // result from CriarFiltroPesquisa also adds nothing.
                if (param.Filtros?.Count > 0)
                {
                    Expression<Func<PEDIDOS, bool>> filter = CriarFiltroPesquisa(param.Filtros);

                    if (filter != null)
                    {
                        efParam.Filter = efParam.Filter.And(filter);
                    }
                }

                // Sorts ascending by CODIGO by default, and replaces that with descending only
                // when OrderCodigo asks for it.
                efParam.Order = (r) => r.OrderBy(s => s.CODIGO);
                if (param.OrderCodigo == SortDirections.Descending)
                {
                    efParam.Order = (r) => r.OrderByDescending(s => s.CODIGO);
                }

                // A Take of zero or less leaves efParam.Take at its default.
                if (param.Take > 0)
                {
                    efParam.Take = param.Take;
                }

                // Asks for the related rows, including the nested USUARIOCRIADOR.CONTATOS and
                // DELIVERY.ENDERECODB, to be loaded with each order.
                efParam.SelectOptions.Includes.Add(r => r.CONTATOS);
                efParam.SelectOptions.Includes.Add(r => r.CONTATOSCOLABORADOR);
                efParam.SelectOptions.Includes.Add(r => r.USUARIOCRIADOR);
                efParam.SelectOptions.Includes.Add(r => r.USUARIOCRIADOR.CONTATOS);
                efParam.SelectOptions.Includes.Add(r => r.DELIVERY);
                efParam.SelectOptions.Includes.Add(r => r.DELIVERY.ENDERECODB);
                efParam.SelectOptions.Includes.Add(r => r.PEDIDOGRUPOENTREGA);

                // Retries the select once after blocking the calling thread for five seconds. If
                // the second attempt throws, the exception reaches the outer catch and becomes an
                // error response.
                try
                {
                    entities = Options.Unit.Pedido.Select(efParam);
                }
                catch (Exception e)
                {
                    Logger?.WriteException(e);
                    System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                    entities = Options.Unit.Pedido.Select(efParam);
                }

                List<PedidoDto> dtos = new List<PedidoDto>();
                // Each entity is mapped one by one. If Select returns a deferred sequence, any
                // failure during enumeration here skips the retry and goes straight to the outer
                // catch.
                foreach (PEDIDOS entity in entities)
                {
                    PedidoDto dto = MapperPedido.Map(entity);
                    dtos.Add(dto);
                }

                response = new ListResponse<PedidoDto>(dtos);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                response = e.Response.ToListResponse<PedidoDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new ListResponse<PedidoDto>(e);
            }

            return response;
        }

        /// <summary>
        /// Lists orders that are neither closed nor deleted and whose TAG is not one of the
        /// excluded tags, ordered by NUMERO. Only CONTATOS is included.
        /// </summary>
        public ListResponse<PedidoListDto> PesquisarAtivos(PesquisaAtivosMesasBalcaoParam param)
        {
            string[] tagsinvalidas = new[] { "M-C", "M-NV" };
            ListResponse<PedidoListDto> response;

            try
            {
                EFSelectParam<PEDIDOS> efParam = new EFSelectParam<PEDIDOS>();
                efParam.Order = (r) => r.OrderBy(s => s.NUMERO);

                // This tag test is an exact match against the array, unlike the substring test in
                // Pesquisar. For example, a TAG of "M-C1" passes here but is excluded there.
                efParam.Filter =
                    r => r.DATAFECHAMENTO == null && 
                         r.DATADELETE == null &&
                         tagsinvalidas.Contains(r.TAG) == false;

                // With both flags set, NUMERO must be at least 1 or equal to -1. One flag keeps
                // only that range. With neither flag, no number condition is added and every open
                // order comes back. For example, NUMERO 0 is dropped whenever at least one flag is
                // set.
                if (param.MesaComanda && param.Balcao)
                {
                    efParam.Filter = efParam.Filter.And(r => r.NUMERO >= 1 || r.NUMERO == -1);
                }
                else if (param.MesaComanda)
                {
                    efParam.Filter = efParam.Filter.And(r => r.NUMERO >= 1);
                }
                else if (param.Balcao)
                {
                    efParam.Filter = efParam.Filter.And(r => r.NUMERO == -1);
                }

                efParam.SelectOptions.Includes.Add(r => r.CONTATOS);

                IEnumerable<PedidoListDto> entities;

                try
                {
                    // The mapping is handed to Select, so the repository produces PedidoListDto
                    // items directly instead of the service looping over entities.
                    entities = Options.Unit.Pedido.Select(efParam, MapperPedido.MapToPedidoListDto);
                }
                catch (Exception e)
                {
                    Logger?.WriteException(e);
                    System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                    entities = Options.Unit.Pedido.Select(efParam, MapperPedido.MapToPedidoListDto);
                }

                response = new ListResponse<PedidoListDto>(entities);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                response = e.Response.ToListResponse<PedidoListDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new ListResponse<PedidoListDto>(e);
            }

            return response;
        }

        /// <summary>
        /// Returns the customer's non-deleted orders with the highest CODIGO first, optionally only
        /// those with a closing date. Unlike the searches, Take is always set from
        /// QuantidadeSelecao, and the select is not retried.
        /// </summary>
        public ListResponse<HistoricoPedidoModel> ListarHistorico(int codCliente, ListagemHistoricoParam param)
        {
            ListResponse<HistoricoPedidoModel> response;

            try
            {
                EFSelectParam<PEDIDOS> efParam = new EFSelectParam<PEDIDOS>();
                efParam.Filter = r => r.CODIGOCONTATOCLIENTE == codCliente && r.DATADELETE == null; 

                if (param.ApenasFinalizados)
                {
                    efParam.Filter = efParam.Filter.And(r => r.DATAFECHAMENTO != null);
                }

                efParam.Order = (r) => r.OrderByDescending(s => s.CODIGO);
                efParam.Take = param.QuantidadeSelecao;

                List<HistoricoPedidoModel> entities = new List<HistoricoPedidoModel>();
                // A failing select or mapping here goes directly to the catch clauses below.
                foreach (PEDIDOS item in Options.Unit.Pedido.Select(efParam))
                {
                    HistoricoPedidoModel model = MapperPedido.MapPedidoHistorico(item);

                    entities.Add(model);
                }

                response = new ListResponse<HistoricoPedidoModel>(entities);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                response = e.Response.ToListResponse<HistoricoPedidoModel>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new ListResponse<HistoricoPedidoModel>(e);
            }

            return response;
        }
    }
}

/*
 * Creates, saves, deletes and edits orders. Criar and Salvar both end in SalvarInternal, which
 * validates the DTO, loads the existing entity or starts a new one, maps the DTO onto it,
 * validates the entity and then adds or updates it. Before that, Criar checks that a requested
 * table number is free for table orders. Excluir marks the order as deleted with the server's time
 * and writes a deletion log, while AtualizarMesa changes only the table number. Public methods
 * turn exceptions into responses, except CriarMobile.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.Extensoes;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using static System.String;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        /// <summary>
        /// Returns the order's key: the value from Add for a new row, or the existing CODIGO for an
        /// update.
        /// </summary>
        private int SalvarInternal(PedidoDto dto)
        {
            dto.GetValidationResponse().ThrowWhenFalse();

            PEDIDOS db;

            // A non-default Codigo means an existing order, loaded through
            // SelecionarValidacaoInternal; a Codigo of 0 starts a new entity.
            if (dto.Codigo != default(int))
                db = SelecionarValidacaoInternal(dto.Codigo, true);
            else
                db = new PEDIDOS();

            MapperPedido.Map(dto, db);

            db.GetValidationResponse().ThrowWhenFalse();

            int retorno;

            // The add-or-update choice uses the entity's CODIGO after mapping, not dto.Codigo, so
            // it follows whatever MapperPedido.Map left in the key.
            if (db.CODIGO == 0)
                retorno = Options.Unit.Pedido.Add(db);
            else
            {
                Options.Unit.Pedido.Modify(db);
                retorno = db.CODIGO;
            }

            Logger?.WriteInfo($"Pedido: {db.CODIGO} - Tag: {db.TAG} - Valor Total: {db.VALORTOTAL} - Valor Itens: {db.VALORTOTALITENS}.");

            return retorno;
        }

        public SingleResponse<int> Criar(ServiceAbstractions.Services.Pedidos.PedidoModels.NovoPedidoParam param)
        {
            try
            {
                var dto = CriarPeditoDto(param);

                // Only table orders that supply a number are checked for availability. Other order
                // types, and table orders without a number, go straight to saving.
                if (param.Tipo == PedidosTipo.Mesa)
                {
                    if (param.NumeroMesaComanda.HasValue)
                    {
                        if (!VerificarNumeroDiponivelInternal(param.NumeroMesaComanda.Value))
                            throw new RuleValidationException($"Mesa ou comanda #{param.NumeroMesaComanda} indisponível.");
                    }
                }

                return new SingleResponse<int>(SalvarInternal(dto));
            }
            catch (RuleValidationException ex)
            {
                // Rule failures, such as an unavailable table, are logged as plain errors and
                // returned with the exception.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<int>(ex);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public SingleResponse<PedidoMobileModel> CriarMobile(ServiceAbstractions.Services.Pedidos.PedidoModels.NovoPedidoParam param)
        {
            // There is no try/catch here, so any exception from CriarPedidoMinimoInternal reaches
            // the caller instead of becoming a response.
            return new SingleResponse<PedidoMobileModel>(CriarPedidoMinimoInternal<PedidoMobileModel>(param));
        }

        public SingleResponse<int> Salvar(ServiceAbstractions.Services.Pedidos.PedidoModels.PedidoDto dto)
        {
            try
            {
                return new SingleResponse<int>(SalvarInternal(dto));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Excluir(int codPedido, ExclusaoPedidoParam param)
        {
            try
            {
                // Deletion is logical: the row stays, and DATADELETE receives the database
                // server's current date and time.
                var pedido = SelecionarValidacaoInternal(codPedido);
                pedido.DATADELETE = Options.Unit.Db.ObterDataHoraServidor();
                Options.Unit.Pedido.Modify(pedido);

                // The log entry with the caller's parameters is written only after the update, so
                // a Modify that throws leaves no log.
                CriarLogInternal(codPedido, param);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse AtualizarMesa(int codigoPedido, short? numeroMesa)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codigoPedido);

                // Rejects any order that is not a table order before changing anything.
                if (pedido.RetornarTipo() != PedidosTipo.Mesa)
                    throw new RuleValidationException("Operação disponível apenas para pedidos do tipo Mesa/Comanda.");

                // A null number is accepted and clears the table; a number that is supplied must
                // be at least 1.
                if (numeroMesa.HasValue)
                {
                    if (numeroMesa.Value <= 0)
                        throw new RuleValidationException("Número da mesa deve ser maior que zero.");
                }

                pedido.NUMEROMESA = numeroMesa;

                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (RuleValidationException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}

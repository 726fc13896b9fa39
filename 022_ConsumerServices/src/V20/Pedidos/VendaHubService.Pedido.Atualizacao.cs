/*
 * Order-level updates and lookups of the same partial service follow the same pattern: create
 * options, build services from Factory on them, run, and disconnect in finally.
 * AtualizarTaxaDesconto and AlterarSomenteValorTaxaEntrega group validation, value application and
 * the AtualizarValores recalculation in one transaction. They commit only when the recalculation
 * reports Success. The remaining methods forward one call to the order or common-order service and
 * return its response, or turn exceptions into failed responses. RetornaPedidoEmAberto awaits its
 * call inside try, so the unit stays connected until the query finishes.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System.Threading.Tasks;
using System;
using Consumer.ServiceAbstractions.Services;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using CALVONO.Common;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <summary>
        /// Atribui a tag enviada para um Pedido
        /// </summary>
        /// <param name="codPedido">
        /// Codigo do Pedido 
        /// <br/> Inteiro
        /// </param>
        /// <param name="tag">
        /// Tag
        /// <br/> 
        /// Ex: 14D524
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse AtribuirTag(int codPedido, string tag)
        {
            // Starts as null; every path below assigns it before the return.
            IExecutionResponse response = null;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options); 
                // A failed tag assignment is thrown by ThrowWhenFalse and caught below, so the
                // caller still receives a failure response rather than an exception.
                service.AtribuirTag(codPedido, tag).ThrowWhenFalse();
                response = new ExecutionResponse();
            }
            catch (ResponseException exResp)
            {
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Serve pra atualizar TaxaServico/Desconto na mesma transação
        /// </summary>
        public IExecutionResponse AtualizarTaxaDesconto(int codPedido, AtualizacaoTaxaDescontoParam param)
        {
            IExecutionResponse response = null;
            string transaction = null;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options); 
                // Validation is a member of this class and takes the same options, so it reads
                // through the unit that holds the transaction.
                var serviceHub = this;

                // The transaction starts before validation so that a rejected validation leaves
                // nothing to undo but still ends the transaction in finally.
                transaction = options.Unit.StartTransaction(); 
                serviceHub.ValidarAlteracaoValoresInternal(options, codPedido);
                
                // The service fee is applied first and the discount second, and each failure stops
                // the sequence. Totals are then recalculated once by AtualizarValores.
                service.AplicarTaxaServico(codPedido, param.TaxaServico).ThrowWhenFalse();
                service.AplicarDesconto(codPedido, param.Desconto).ThrowWhenFalse(); 
                // This recalculation's result decides the commit. If it reports failure, both the
                // applied fee and the discount are rolled back.
                response = service.AtualizarValores(codPedido);
            }
            catch (ResponseException exResp)
            {
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                // A null transaction means the unit was never created or the start failed, so
                // neither commit nor rollback is attempted.
                if (transaction != null)
                {
                    if (response != null && response.Success)
                        options.Unit.CommitTransaction(transaction);
                    else
                        options.Unit.RollbackTransaction(transaction);
                }                
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Atualiza a mesa de um determinado pedido.
        /// </summary>
        /// <param name="codPedido">Código do Pedido</param>
        /// <param name="numeroMesa">Numero da mesa</param>
        /// <see cref="PedidoService.AtualizarMesa"/>
        public IExecutionResponse AtualizarMesa(int codPedido, short? numeroMesa)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);

                // The service result is passed through unchanged, including a null table number. A
                // failed result is not thrown here.
                response = service.AtualizarMesa(codPedido, numeroMesa);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Verifica a disponibilidade da mesa/comanda e indica se a mesma é utilizável
        /// </summary>
        /// <param name="mesaComanda">Código da Mesa/Comanda</param>
        /// <see cref="PedidoService.VerificarMesaComandaDisponivel"/>
        public SingleResponse<bool> VerificarMesaComandaDisponivel(int mesaComanda)
        {
            SingleResponse<bool> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);

                // The availability flag and any error both come from the service response; only
                // unexpected exceptions are wrapped here.
                response = service.VerificarMesaComandaDisponivel(mesaComanda);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Serve pra atualizar Taxa de Entrega de forma isolada, sem forçar gerenciarfilaenvio
        /// </summary>
        public IExecutionResponse AlterarSomenteValorTaxaEntrega(int codPedido, double? valorTaxaEntrega)
        {
            IExecutionResponse response = null;
            string transaction = null;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                var serviceHub = this;

                transaction = options.Unit.StartTransaction();
                serviceHub.ValidarAlteracaoValoresInternal(options, codPedido);
                // Only the delivery fee is applied, and it may be null. Unlike the customer-link
                // methods, the send queue is not refreshed here.
                service.AplicarTaxaEntrega(codPedido, valorTaxaEntrega).ThrowWhenFalse();
                // The commit depends on the recalculated values succeeding. A failed recalculation
                // rolls back the fee change as well.
                response = service.AtualizarValores(codPedido);
            }
            catch (ResponseException exResp)
            {
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (transaction != null)
                {
                    if (response != null && response.Success)
                        options.Unit.CommitTransaction(transaction);
                    else
                        options.Unit.RollbackTransaction(transaction);
                }
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Cria as mensagens delivery para o app do entregador.
        /// </summary>
        /// <param name="codPedido">
        /// Código do Pedido
        /// <br/> Inteiro
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse CriarMensagensAppEntregador(int codPedido)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarComumPedidoService(options);
                // The send queue is built for the deliverer currently assigned to the order, as
                // opposed to the explicit collaborator used by the next method.
                response = service.GerenciarFilaEnvioComEntregadorAtual(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The failure is reported as a SingleResponse<bool> carrying the exception,
                // returned through the IExecutionResponse result type.
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Cria as mensagens delivery para o app do entregador.
        /// </summary>
        /// <param name="codPedido">
        /// Código do Pedido
        /// <br/> Inteiro
        /// </param>
        /// <param name="codColaborador">Codigo do Colaborador</param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse CriarMensagemEntregadorAppEntregador(int codPedido, int codColaborador)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarComumPedidoService(options);
                // Queue messages go to the deliverer identified by codColaborador.
                response = service.GerenciarFilaEntregador(codPedido, codColaborador);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Retorna a lista de mesas
        /// </summary>
        /// <param name="numeroMesaOuComanda">
        /// Número da Mesa ou Comanda 
        /// <br/> Inteiro
        /// </param>
        /// <returns>SingleResponse[Mesa]</returns>
        public SingleResponse<Mesas> ListarMesas(int? numeroMesaOuComanda)
        {
            SingleResponse<Mesas> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                // A null table or tab number is passed on unchanged to the service.
                response = service.ListarMesas(numeroMesaOuComanda);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex); 
                response = new SingleResponse<Mesas>(ex);

            }

            finally
            {
                options?.Disconnect();
            }

            return response;

        }

        /// <summary>
        /// Retorna o pedido em aberto da mesa/comanda
        /// </summary>
        /// <param name="mesaComanda">
        /// Mesa ou Comanda 
        /// <br/> Inteiro
        /// </param>
        /// <returns>SingleResponse[int?]</returns>
        public async Task<SingleResponse<int?>> RetornaPedidoEmAberto(int mesaComanda)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                // Awaiting inside try keeps the finally block from disconnecting until the query
                // completes. Returning the task without await would release the unit while the
                // call was still running.
                return await service.RetornaPedidoEmAberto(mesaComanda); 
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Exceptions thrown by the awaited task surface here and become a failed response
                // carrying the exception.
                return new SingleResponse<int?>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Selecionar de modo simplificado preparando para internoacao
        /// </summary>
        /// <param name="codPedido">Praticamente uma primeira obtenção do PEDIDO sobre o Código do Pedido</param>
        /// <returns>SingleResponse[InfoPedidoNumero]</returns>
        public SingleResponse<InfoPedidoNumero> SelecionarNumero(int codPedido)
        {
            SingleResponse<InfoPedidoNumero> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                // The order-number lookup comes straight from the service; this method only adds
                // the connection lifecycle and the exception wrapping.
                response = service.SelecionarNumero(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<InfoPedidoNumero>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }
    }
}

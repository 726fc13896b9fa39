/*
 * Delivery operations of the same hub service: updating a delivery's note and schedule, checking
 * its fee asynchronously, changing the fee table applied to an order, and deciding whether an
 * order needs a collaborator. Each method opens its own unit and disconnects it in finally. The
 * work goes either through the delivery or order services, or directly through the unit's
 * repositories. Only ModificarTaxaEntrega uses a transaction, committing when its response reports
 * success.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Services.Extensoes;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        #region Obter Taxa Entrega
        /// <summary>
        /// Thin wrapper over the delivery service with only a generic catch, so a ResponseException
        /// is wrapped as a failed bool response instead of keeping its own response.
        /// </summary>
        public IExecutionResponse AtualizarObservacaoDelivery(int codPedido, string observacao)
        {
            IExecutionResponse result;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
                result = deliveryService.AtualizarObservacao(codPedido, observacao);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Same pattern as AtualizarObservacaoDelivery; the nullable date and time is passed
        /// straight to the delivery service.
        /// </summary>
        public IExecutionResponse AtualizarAgendamento(int codPedido, DateTime? datahora)
        {
            IExecutionResponse result;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
                result = deliveryService.AtualizarAgendamento(codPedido, datahora);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// The await sits inside the try, so exceptions from the asynchronous check are caught, and
        /// the unit is disconnected only after the task completes.
        /// </summary>
        public async Task<SingleResponse<VerificacaoTaxaModel>> VerificarTaxaEntregaAsync(int codPedido, int codEndereco, bool forcarAtualizacao)
        {
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
                return await deliveryService.VerificarTaxaEntregaAsync(codPedido, codEndereco, forcarAtualizacao);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<VerificacaoTaxaModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
        }
        #endregion

        #region Modificar Motoboy

        /// <summary>
        /// Sets or clears the fee table on a delivery order. With codTaxa, the fee record's code
        /// goes onto the delivery and onto the linked address, if any. Without it, the order's
        /// delivery value becomes zero and the delivery's fee code is cleared, while the address
        /// keeps its code.
        /// </summary>
        public SingleResponse<string> ModificarTaxaEntrega(int codPedido, int? codTaxa)
        {
            SingleResponse<string> result = null;
            string transaction = null;
            string mensagem = null;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IPedidoService pedidoService = Factory.CriarPedidoService(options);
                // The transaction opens before ValidarAlteracaoValoresInternal, so that call runs
                // on the same unit, and a failure there rolls back through the finally.
                transaction = options.Unit.StartTransaction();
                ValidarAlteracaoValoresInternal(options, codPedido);

                PEDIDOS pedido = options.Unit.Pedido.Find(codPedido);
                if (pedido == null)
                {
                    // RuleValidationException is not a ResponseException, so it lands in the
                    // generic catch and is wrapped as a failed response.
                    throw new RuleValidationException(PadraoRes.NaoLocalizado.Format(codPedido));
                }
                DELIVERY delivery = options.Unit.Delivery.Find(codPedido);
                if (delivery == null)
                {
                    throw new RuleValidationException(PadraoRes.NaoLocalizado.Format(codPedido));
                }
                // A null address code becomes 0, which leaves endereco null and skips the address
                // update.
                int codEnderecoEntrega = delivery.CODIGOENDERECO.GetValueOrDefault();
                ENDERECO endereco = null;
                if (codEnderecoEntrega > 0)
                {
                    endereco = options.Unit.Endereco.Find(codEnderecoEntrega);
                }

                if (codTaxa.HasValue)
                {
                    TAXAENTREGA taxaRecord = options.Unit.TaxaEntrega.Find(codTaxa.Value);
                    if (taxaRecord == null)
                    {
                        throw new RuleValidationException(PadraoRes.NaoLocalizado.Format(codTaxa));
                    }
                    // Online orders keep their current delivery value and get an explanatory
                    // message, but still receive the new fee code.
                    if (!pedido.IsOnline())
                    {
                        pedido.VALORENTREGA = taxaRecord.VALOR;
                    }
                    else
                    {
                        mensagem = "Valor não será alterado para pedidos online";
                    }
                    delivery.CODIGOTAXAENTREGA = taxaRecord.CODIGO;
                    if (endereco != null)
                    {
                        endereco.CODIGOTAXAENTREGA = taxaRecord.CODIGO;
                    }
                }
                else
                {
                    pedido.VALORENTREGA = Decimal.Zero;
                    delivery.CODIGOTAXAENTREGA = null;
                }
                options.Unit.Pedido.Modify(pedido);
                options.Unit.Delivery.Modify(delivery);
                if (endereco != null)
                {
                    options.Unit.Endereco.Modify(endereco);
                }

                // Totals are recomputed after the records are modified, so they include the new
                // delivery value; the message, if any, travels with the success response.
                pedidoService.AtualizarValores(codPedido).ThrowWhenFalse();
                result = new SingleResponse<string>(true, mensagem);
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteResponse(respEx.Response);
                result = respEx.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<string>(ex);
            }
            finally
            {
                if (transaction != null)
                {
                    if (result?.Success == true)
                    {
                        options.Unit.CommitTransaction(transaction);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(transaction);
                    }
                }
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Read-only check with no transaction. A Delivery order needs a collaborator only when its
        /// delivery type is RetiradaRestaurante, a Balcao order always does, and every other type
        /// gives false. A missing order or delivery record throws into the generic catch and yields
        /// a failed response.
        /// </summary>
        public SingleResponse<bool> VerificarNecessidadeColaborador(int codPedido)
        {
            SingleResponse<bool> result = null;
            IUnitOptions options = null;
            bool necessita = false;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                PEDIDOS pedido = options.Unit.Pedido.Find(codPedido);
                if (pedido == null)
                {
                    throw new RuleValidationException(PadraoRes.NaoLocalizado.Format(codPedido));
                }
                PedidosTipo tipo = pedido.RetornarTipo();
                if (tipo == PedidosTipo.Delivery)
                {
                    DELIVERY delivery = options.Unit.Delivery.Find(codPedido);
                    if (delivery == null)
                    {
                        throw new RuleValidationException(PadraoRes.NaoLocalizado.Format(codPedido));
                    }
                    EntregaTipos tipoEntrega = delivery.RetornarTipoEntrega();
                    necessita = tipoEntrega == EntregaTipos.RetiradaRestaurante;
                }
                else if (tipo == PedidosTipo.Balcao)
                {
                    necessita = true;
                }
                result = new SingleResponse<bool>(necessita);
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteResponse(respEx.Response);
                result = respEx.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }
        #endregion
    }
}

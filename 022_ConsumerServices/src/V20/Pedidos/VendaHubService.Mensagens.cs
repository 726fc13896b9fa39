/*
 * Both methods are read-through calls: each opens its own unit, delegates to the PDV item message
 * service, and disconnects in finally whether or not an error occurred. Any exception is logged
 * and turned into a failed response of the method's type, so callers receive a response object
 * instead of the exception.
 */
using Consumer.Utils.Extensions.Logging;
using System;
using Consumer.Abstractions.Data.V2;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <inheritdoc />
        public SingleResponse<MensagemItemPDVSelectModel> ConsultarMensagensItens(int codigoColaborador, int codigoEmpresa)
        {
            SingleResponse<MensagemItemPDVSelectModel> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // The service's response is passed straight back, whether it succeeded or not;
                // only thrown exceptions are converted here.
                response = Factory.CriarMensagemItemPDVService(options)
                    .Consultar(codigoColaborador, codigoEmpresa);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<MensagemItemPDVSelectModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public IExecutionResponse NotificarMensagem(int codPedido)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // This method starts no transaction, and the response from Comunicar is returned
                // as is, failed or not.
                response = Factory.CriarMensagemItemPDVService(options)
                    .Comunicar(codPedido);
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
    }
}

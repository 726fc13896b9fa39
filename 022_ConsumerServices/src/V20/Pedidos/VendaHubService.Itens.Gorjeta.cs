/*
 * Rebuilds the tip item of an order inside one database transaction. AtualizarGorjeta opens a
 * unit, checks that the order's closing state allows the change, writes a general log entry tagged
 * with the order and user, and then asks the item service to add the tip. The transaction is
 * committed only when the final response succeeded. Any thrown error or failed response rolls back
 * every step, including the log entry.
 */
using System;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.CommonObjects.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <inheritdoc />
        public IExecutionResponse AtualizarGorjeta(int codPedido, RecalculoGorjetaParam param)
        {
            IExecutionResponse response = null;
            IUnitOptions options = null;
            string transactionId = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var logGeralService = Factory.CriarLogGeralService(options);
                var itemService = Factory.CriarItemPedidoService(options);
                // The transaction starts only after both services are created, so a failure while
                // creating them leaves transactionId null and the finally block skips both commit
                // and rollback.
                transactionId = options.Unit.StartTransaction();

                // This runs before any write, so an order whose state forbids the change aborts
                // with nothing yet written; the meaning of the true flag is set by that method.
                this.ValidarEstadoFechamentoInternal(options, codPedido, true);

                var novoLog = new NovoLogParam() {
                    Origem = "Pedido",
                    CodigoOrigem = codPedido,
                    Descricao = "Revisar item gorjeta",
                    CodigoUsuario = param.CodigoUsuario
                };

                logGeralService.Criar(novoLog).ThrowWhenFalse();
                // The item service's response becomes the method result, and it is also thrown on
                // failure so that the log insert is rolled back with it.
                response = itemService.AdicionarGorjeta(codPedido);
                response.ThrowWhenFalse();

            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                response = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool?>(ex);
            }
            finally
            {
                // Commit needs a non-null, successful response. For example, if AdicionarGorjeta
                // fails, the ResponseException catch sets that failed response, and the rollback
                // discards the log row as well.
                if (transactionId is not null)
                {
                    if (response is not null && response.Success)
                        options.Unit.CommitTransaction(transactionId);
                    else
                        options.Unit.RollbackTransaction(transactionId);
                }
                options?.Disconnect();
            }

            return response;
        }
    }
}

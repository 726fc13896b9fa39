/*
 * Marks one order item as printed and, when asked, stamps its produced and delivered times with
 * the database server's clock. The private method does the lookup and the change. The public
 * method wraps it: on a DbUpdateException it logs the error, hands it to HandleFbException, waits
 * three seconds and repeats the whole lookup and update once. A second failure, or any other
 * error, becomes an error response.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Threading.Tasks;
using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Consumer.Data.Entities;
using static Consumer.Utils.Extensions.Logging.LoggerExtensions;

#nullable enable

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        private void MarcarImpressaoInternal(int codItemPedido, bool marcarComoProduzidoEntregue)
        {
            // Server time is used so that the stamps do not depend on the client's clock. The same
            // instant is written to both fields.
            DateTime agora = Options.Unit.Db.ObterDataHoraServidor();

            // An unknown item code throws here. The public wrapper reports it through its general
            // Exception handler.
            ITENSPEDIDO lItemPedido = Options.Unit.PedidoItem.Localizar(codItemPedido) ?? throw new RuleValidationException("Não encontrado");
            lItemPedido.IMPRESSO = OpcoesSN.Sim;
            if (marcarComoProduzidoEntregue)
            {
                lItemPedido.DATAHORAENTREGUE = agora;
                lItemPedido.DATAHORAPRODUZIDO = agora;
            }
            Options.Unit.PedidoItem.Modify(lItemPedido);
        }

        public IExecutionResponse MarcarItemComoImpresso(int codItemPedido, bool marcarComoProduzidoEntregue = false)
        {
            IExecutionResponse retorno;

            try
            {
                // The inner try allows exactly one retry. An exception from the retry escapes to
                // the outer catch blocks.
                try
                {
                    MarcarImpressaoInternal(codItemPedido, marcarComoProduzidoEntregue);
                }
                catch (DbUpdateException ex)
                {
                    Logger?.WriteException(ex);
                    this.HandleFbException(SrvFactory.OrigemOperacao, ex);
                    // Blocks the calling thread for three seconds. The retry then reloads the item
                    // instead of reusing the one that failed.
                    Task.Delay(TimeSpan.FromSeconds(3)).Wait();
                    MarcarImpressaoInternal(codItemPedido, marcarComoProduzidoEntregue);
                }
                retorno = new ExecutionResponse();
            }
            catch (DbUpdateException ex)
            {
                Logger?.WriteException(ex);
                // The outer handler logs the error and passes it to HandleFbException again for
                // the second failure before building the error response.
                this.HandleFbException(SrvFactory.OrigemOperacao, ex);
                retorno = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }
    }
}

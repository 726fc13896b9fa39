using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Base.Interfaces
{
    public interface IMessageQueueService
    {
        /// <summary>
        ///     Envia uma mensagem para a fila indicando a alteração que ocorreu na comanda
        /// </summary>
        Task OrderMessage(int orderId, OrderChanges orderChanges, bool includes = false);

        /// <summary>
        ///     Envia uma mensagem para a fila dos comandos que estão sendo executados
        ///     indicando a sincronização dos dados da comanda para clientes de cadastro.
        /// </summary>
        Task OrderCrmMessage(int orderId);

        Task InsertMessage(NewMessageAggregates message);

        /// <summary>
        /// Reports that a stock item dropped to newStock, for minimum-stock notices.
        /// </summary>
        Task StockMinimum(string name, decimal newStock);
    }
}

/*
 * Builds notification messages for order changes, new-order events and minimum-stock alerts, and
 * stores them as queue rows. Each public builder serializes a payload to JSON with Newtonsoft.Json
 * and wraps it in a NewMessageResult tagged LabelQueue.Notificacao. It then hands the message to
 * InsertMessage, which stamps an id and a time and saves it through the repository. OrderMessage
 * can chain into OrderCrmMessage, so one call may store two rows.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary.Notification;
using ComandaApp.Domain.Models.Auxiliary.Notification.Base;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Services.Base.Interfaces;
using Newtonsoft.Json;

namespace ComandaApp.Domain.Services.Base
{
    public class MessageQueueService(IMessageQueueRepository messageQueueRepository) : IMessageQueueService
    {
        private readonly IMessageQueueRepository _messageQueueRepository = messageQueueRepository;

        public async Task OrderMessage(int orderId, OrderChanges orderChanges, bool includes)
        {
            // Origin is Agent only for a creation change and ComandaMobile otherwise. Tipo is null
            // for item changes and TableAndCommands for every other change.
            var orderChangeResult = new OrderChangeResult
            {
                Codigo = orderId,
                Alteracao = orderChanges,
                Origem = orderChanges == OrderChanges.Criacao ? OperationOrigin.Agent : OperationOrigin.ComandaMobile,
                NomeEstacao = Environment.MachineName,
                Tipo = orderChanges != OrderChanges.Itens ? OrderTypes.TableAndCommands : null
            };

            var newMessageResult = new NewMessageResult
            {
                Name = "Pedido",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(orderChangeResult)
            };

            // The order notification is stored first. The second message is added only when
            // includes is true, and it is not attempted if the first insert throws.
            await InsertMessage(newMessageResult);
            if (includes) await OrderCrmMessage(orderId);
        }

        public async Task OrderCrmMessage(int orderId)
        {
            // The anonymous object serializes to a JSON object with a single orderId property.
            var orderChangeResult = new { orderId };

            var newMessageResult = new NewMessageResult
            {
                Name = "NovoPedido",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(orderChangeResult)
            };

            await InsertMessage(newMessageResult);
        }

        public async Task StockMinimum(string name, decimal newStock)
        {
            var stockMinimumResult = new
            {
                Title = "Estoque mínimo atingido",
                Message = $"O insumo '{name}' atingiu seu estoque mínimo: {newStock}"
            };

            var newMessageResult = new NewMessageResult
            {
                Name = "EstoqueMinimo",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(stockMinimumResult)
            };

            await InsertMessage(newMessageResult);
        }

        public async Task InsertMessage(NewMessageResult messageDto)
        {
            // A fresh GUID string keys each row, the insert time is local machine time, and
            // TicketNumber always starts at zero.
            var messages = new MessageQueue
            {
                Id = Guid.NewGuid().ToString(),
                Name = messageDto.Name,
                Tag = messageDto.Tag,
                Message = messageDto.Message,
                InsertedInto = DateTime.Now,
                TicketNumber = 0
            };

            await _messageQueueRepository.AddAsync(messages);
        }
    }
}

/*
 * Builds notification messages and writes them to the message queue table through the repository.
 * Order-change, new-order and minimum-stock payloads are serialized to JSON and wrapped in a
 * message aggregate with a name and the notification tag. All three funnel into InsertMessage,
 * which assigns the identity, timestamp and ticket number before persisting.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using Newtonsoft.Json;

namespace ComandaApp.Application.Services.Base
{
    public class MessageQueueService(
        IMessageQueueRepository messageQueueRepository) : IMessageQueueService
    {
        private readonly IMessageQueueRepository _messageQueueRepository = messageQueueRepository;

        public async Task OrderMessage(int orderId, OrderChanges orderChanges, bool includes)
        {
            // Origin depends on the change kind: Criacao is marked as coming from the agent and
            // every other change as coming from the mobile app. Tipo is left null for item changes
            // and set to tables-and-commands otherwise.
            var orderMessage = new OrderChangeAggregates
            {
                Codigo = orderId,
                Alteracao = orderChanges,
                Origem = orderChanges == OrderChanges.Criacao ? OperationOrigin.Agent : OperationOrigin.ComandaMobile,
                NomeEstacao = Environment.MachineName,
                Tipo = orderChanges == OrderChanges.Itens ? null : OrderTypes.TableAndCommands
            };

            var newMessage = new NewMessageAggregates
            {
                Name = "Pedido",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(orderMessage)
            };

            await InsertMessage(newMessage);

            // When requested, a second, separate "NovoPedido" message carrying only the order code
            // is queued after the first one has been inserted.
            if (includes)
            {
                await OrderCrmMessage(orderId);
            }
        }

        public async Task OrderCrmMessage(int orderId)
        {
            var orderMessage = new { Codigo = orderId };

            var newMessage = new NewMessageAggregates
            {
                Name = "NovoPedido",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(orderMessage)
            };

            await InsertMessage(newMessage);
        }

        public async Task StockMinimum(string name, decimal newStock)
        {
            // The text is built by concatenation, so newStock is formatted with the current
            // culture's decimal separator.
            var messageObject = new
            {
                title = "Estoque mínimo atingido",
                message = "O insumo '" + name + "' atingiu seu estoque mínimo: " + newStock
            };

            var newMessage = new NewMessageAggregates
            {
                Name = "EstoqueMinimo",
                Tag = LabelQueue.Notificacao,
                Message = JsonConvert.SerializeObject(messageObject)
            };

            await InsertMessage(newMessage);
        }

        /// <summary>
        /// Each call creates a fresh GUID string as the key, stamps local server time and sets
        /// TicketNumber to 0, so two identical payloads still produce two distinct queue rows.
        /// </summary>
        public async Task InsertMessage(NewMessageAggregates messageDto)
        {
            var newMessage = new MessageQueue
            {
                Id = Guid.NewGuid().ToString(),
                Name = messageDto.Name,
                Tag = messageDto.Tag,
                Message = messageDto.Message,
                InsertedInto = DateTime.Now,
                TicketNumber = 0,
            };

            await _messageQueueRepository.AddAsync(newMessage);
        }
    }
}

/*
 * Saves queue messages straight away and answers two yes/no questions about an order: whether its
 * delivery carries an app identifier, and whether it came from the digital menu or a totem. Each
 * check loads the order untracked by id, and an unknown order gives false.
 */
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Base
{
    public class MessageQueueRepository : IMessageQueueRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public MessageQueueRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Metodo para adicionar mensagem na fila
        /// </summary>
        /// <param name="messageQueue"></param>
        /// <returns></returns>
        public async Task<MessageQueue> AddAsync(MessageQueue messageQueue)
        {
            await _dbContext.MessageQueues.AddAsync(messageQueue);
            // Saving here writes at once rather than waiting for a unit of work, and it also
            // flushes any other pending changes tracked by the same context.
            await _dbContext.SaveChangesAsync();
            return messageQueue;
        }

        public async Task<bool> ValidateDeliveryAppIntegration(int orderId)
        {
            var order = await _dbContext.Orders.Include(o => o.Delivery).AsNoTracking().FirstOrDefaultAsync(o => o.Id == orderId);
            // A missing order, a missing delivery, or a null or empty AppIdentifier all give
            // false.
            return order?.Delivery is not null && !string.IsNullOrEmpty(order.Delivery.AppIdentifier);
        }

        public async Task<bool> ValidatePartnerApiIntegration(int orderId)
        {
            var order = await _dbContext.Orders.AsNoTracking().FirstOrDefaultAsync(o => o.Id == orderId);
            // With no order, both comparisons are made against null, so the result is false.
            return order?.OriginOrderId == (int)ComandaApp.Domain.Enums.OrderOrigin.DigitalMenu || order?.OriginOrderId == (int)ComandaApp.Domain.Enums.OrderOrigin.Totem;
        }
    }
}

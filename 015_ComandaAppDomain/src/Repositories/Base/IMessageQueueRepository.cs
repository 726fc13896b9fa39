/*
 * Stores MessageQueue entries and reports, per order id, whether delivery-app or partner-API
 * integration checks pass.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Base;

public interface IMessageQueueRepository
{
    Task<MessageQueue> AddAsync(MessageQueue messageQueue);
    Task<bool> ValidateDeliveryAppIntegration(int orderId);
    Task<bool> ValidatePartnerApiIntegration(int orderId);
}

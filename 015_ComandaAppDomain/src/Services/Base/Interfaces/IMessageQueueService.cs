/*
 * Queues notifications: order changes with optional related data, CRM messages per order, prebuilt
 * messages, and minimum-stock alerts carrying a name and the new stock level.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary.Notification.Base;

namespace ComandaApp.Domain.Services.Base.Interfaces;

public interface IMessageQueueService
{
    Task OrderMessage(int orderId, OrderChanges orderChanges, bool includes = false);
    Task OrderCrmMessage(int orderId);
    Task InsertMessage(NewMessageResult message);
    Task StockMinimum(string name, decimal newStock);
}

/*
 * Checks, for a given user, that an order and a cashier are open.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Services.Base.Interfaces;

public interface ISystemValidatorService
{
    Task CheckOrderAndCashierOpen(User user, int orderId);
}

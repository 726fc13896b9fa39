/*
 * Declares an async lookup of an order's consumption-form status by order id.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.Services.Print;

public interface IGetConsumptionFormsStatusService
{
    Task<ConsumptionFormsStatusResponse> GetStatus(int orderId);
}

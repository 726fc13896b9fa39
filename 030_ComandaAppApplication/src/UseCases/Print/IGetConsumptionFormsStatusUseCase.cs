/*
 * Fetches the consumption-form status of an order by its id.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.UseCases.Print;

public interface IGetConsumptionFormsStatusUseCase
{
    Task<ConsumptionFormsStatusResponse> Execute(int orderId);
}

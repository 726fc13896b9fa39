/*
 * Rejects order ids below one with a bad-request error, then returns the order's consumption-forms
 * status from the status service.
 */
using ComandaApp.Application.Services.Print;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Print;

public class GetConsumptionFormsStatusUseCase : IGetConsumptionFormsStatusUseCase
{
    private readonly IGetConsumptionFormsStatusService _statusService;

    public GetConsumptionFormsStatusUseCase(IGetConsumptionFormsStatusService statusService)
    {
        _statusService = statusService;
    }

    public async Task<ConsumptionFormsStatusResponse> Execute(int orderId)
    {
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        return await _statusService.GetStatus(orderId);
    }
}

/*
 * Validates a reprint request for an order, then passes the order id and the whole request to the
 * consumption-forms print service's Reprint.
 */
using ComandaApp.Application.Services.Print;
using ComandaApp.Contracts.Requests.Print;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Print;

public class ReprintConsumptionFormsPrintTextUseCase : IReprintConsumptionFormsPrintTextUseCase
{
    private readonly IGetConsumptionFormsPrintTextService _printService;
    private const int MIN_PRINT_WIDTH = 30;
    private const int MAX_PRINT_WIDTH = 100;

    public ReprintConsumptionFormsPrintTextUseCase(IGetConsumptionFormsPrintTextService printService)
    {
        _printService = printService;
    }

    public async Task<ConsumptionFormsPrintResponse> Execute(int orderId, ReprintConsumptionFormsRequest request)
    {
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        // Uses the same inclusive range of 30 to 100 as the other print use cases.
        if (request.PrintWidth < MIN_PRINT_WIDTH || request.PrintWidth > MAX_PRINT_WIDTH)
            throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.MAX_AND_MIN_PRINT_WIDTH, MIN_PRINT_WIDTH, MAX_PRINT_WIDTH));

        // A null list and an empty list are both rejected. Checks run in order, so an invalid
        // width is reported before missing item ids.
        if (request.OrderItemIds == null || request.OrderItemIds.Count == 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ITEM_IDS_REQUIRED);

        return await _printService.Reprint(orderId, request);
    }
}

/*
 * Validates the order id and a print width from 30 to 100 inclusive, then returns the order's
 * print text from the print service.
 */
using ComandaApp.Application.Services.Print;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Print;

public class GetOrderPrintTextUseCase : IGetOrderPrintTextUseCase
{
    private readonly IGetOrderPrintTextService _printService;
    private const int MIN_PRINT_WIDTH = 30;
    private const int MAX_PRINT_WIDTH = 100;

    public GetOrderPrintTextUseCase(IGetOrderPrintTextService printService)
    {
        _printService = printService;
    }

    public async Task<OrderPrintTextResponse> Execute(int orderId, int printWidth)
    {
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        // The order id is checked first, so when both values are invalid, the order id error is
        // the one reported.
        if (printWidth < MIN_PRINT_WIDTH || printWidth > MAX_PRINT_WIDTH)
            throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.MAX_AND_MIN_PRINT_WIDTH, MIN_PRINT_WIDTH, MAX_PRINT_WIDTH));

        return await _printService.GeneratePrintText(orderId, printWidth);
    }
}

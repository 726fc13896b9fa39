/*
 * Validates the order id and the print width, then asks the print service for the
 * consumption-forms text at that width.
 */
using ComandaApp.Application.Services.Print;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Print;

public class GetConsumptionFormsPrintTextUseCase : IGetConsumptionFormsPrintTextUseCase
{
    private readonly IGetConsumptionFormsPrintTextService _printService;
    /// <summary>
    /// The range is inclusive: widths of 30 and 100 pass, while 29 and 101 are rejected.
    /// </summary>
    private const int MIN_PRINT_WIDTH = 30;
    private const int MAX_PRINT_WIDTH = 100;

    public GetConsumptionFormsPrintTextUseCase(IGetConsumptionFormsPrintTextService printService)
    {
        _printService = printService;
    }

    public async Task<ConsumptionFormsPrintResponse> Execute(int orderId, int printWidth)
    {
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        if (printWidth < MIN_PRINT_WIDTH || printWidth > MAX_PRINT_WIDTH)
            throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.MAX_AND_MIN_PRINT_WIDTH, MIN_PRINT_WIDTH, MAX_PRINT_WIDTH));

        return await _printService.GeneratePrintText(orderId, printWidth);
    }
}

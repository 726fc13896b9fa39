/*
 * Declares how an order's print text is produced, laid out for a given print width.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.Services.Print;

public interface IGetOrderPrintTextService
{
    Task<OrderPrintTextResponse> GeneratePrintText(int orderId, int printWidth);
}

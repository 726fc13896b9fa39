/*
 * Generates an order's print text formatted for a given print width.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.UseCases.Print;

public interface IGetOrderPrintTextUseCase
{
    Task<OrderPrintTextResponse> Execute(int orderId, int printWidth);
}

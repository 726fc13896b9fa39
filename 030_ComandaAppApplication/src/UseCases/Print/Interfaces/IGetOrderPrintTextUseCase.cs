/*
 * Contract that produces printable text for an order, given the order id and a print width.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.UseCases.Print.Interfaces
{
    public interface IGetOrderPrintTextUseCase
    {
        Task<OrderPrintTextResponse> GetPrintText(int orderId, int printWidth);
    }
}

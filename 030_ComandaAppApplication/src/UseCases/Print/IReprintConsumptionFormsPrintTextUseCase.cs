/*
 * Reprints the consumption forms for an order, driven by a reprint request rather than a print
 * width.
 */
using ComandaApp.Contracts.Requests.Print;
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.UseCases.Print;

public interface IReprintConsumptionFormsPrintTextUseCase
{
    Task<ConsumptionFormsPrintResponse> Execute(int orderId, ReprintConsumptionFormsRequest request);
}

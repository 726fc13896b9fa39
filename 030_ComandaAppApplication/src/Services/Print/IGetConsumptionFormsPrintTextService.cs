/*
 * Declares how consumption-form print text is generated for an order at a given print width, and
 * how it is reprinted from a request.
 */
using ComandaApp.Contracts.Requests.Print;
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.Services.Print;

public interface IGetConsumptionFormsPrintTextService
{
    Task<ConsumptionFormsPrintResponse> GeneratePrintText(int orderId, int printWidth);
    Task<ConsumptionFormsPrintResponse> Reprint(int orderId, ReprintConsumptionFormsRequest request);
}

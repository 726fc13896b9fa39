/*
 * Generates consumption-form print text for an order at a given print width.
 */
using ComandaApp.Contracts.Responses.Print;

namespace ComandaApp.Application.UseCases.Print;

public interface IGetConsumptionFormsPrintTextUseCase
{
    Task<ConsumptionFormsPrintResponse> Execute(int orderId, int printWidth);
}

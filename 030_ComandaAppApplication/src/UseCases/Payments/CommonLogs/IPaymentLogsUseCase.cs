/*
 * Overloads Execute for two request types: a payment creation request and a payment log request.
 */
using ComandaApp.Contracts.Requests.Payments;

namespace ComandaApp.Application.UseCases.Payments.CommonLogs;

public interface IPaymentLogsUseCase
{
    Task Execute(CreatePaymentRequest request);
    Task Execute(PaymentLogRequest request);
}

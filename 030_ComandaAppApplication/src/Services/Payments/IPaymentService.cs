/*
 * Groups payment operations on orders. Create and delete take the acting user and report success
 * as a bool, while the reads return response objects.
 */
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;

namespace ComandaApp.Application.Services.Payments;

public interface IPaymentService
{
    Task<PaymentTypesResponse> GetPaymentTypes();
    Task<bool> CreatePayments(
        CreatePaymentsRequestDto request,
        Domain.Entities.User user
    );
    Task<OrderPaymentResponse> GetOrderPayments(
        int orderId);
    Task<bool> DeletePayment(
        int paymentId,
        int orderId,
        Domain.Entities.User user
    );
}

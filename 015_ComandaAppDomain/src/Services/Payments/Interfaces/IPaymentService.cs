/*
 * Payment service: lists payment types, creates payments from a request, reads an order's payments
 * and deletes one payment. The acting User is passed to each change.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses; 

namespace ComandaApp.Domain.Services.Payments.Interfaces;
public interface IPaymentService
{
    Task<PaymentTypesResponseDto> GetPaymentTypes();
    Task<bool> CreatePayments(CreatePaymentsRequestDto request, User user);
    Task<OrderPaymentResponseDto> GetOrderPayments(int orderId);
    Task<bool> DeletePayment(int paymentId, int orderId, User user);
}

/*
 * Payment data for orders and cash registers, with payment methods, their terms per card operator,
 * card operators and linked POS devices. UpdatePaymentAsync is its only write.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Payments;

public interface IReadOnlyPaymentRepository
{
    Task<decimal> GetTotalPaymentsByOrderIdAsync(int orderId);
    Task<decimal> GetTotalByOrderIdAsync(int orderId);
    Task<decimal> GetTotalPaymentsByCashRegisterIdAsync(int cashRegisterId);
    Task<List<Payment>> GetPaymentsByCashRegisterIdAsync(int cashRegisterId);
    Task<List<Payment>> GetPaymentMethod(int orderId);
    Task<List<PaymentMethod>> GetPaymentMethodsAsync();
    Task<List<PaymentMethodTerm>> GetPaymentMethodTermsAsync();
    /// <summary>
    /// A term is looked up by the pair of payment method id and card operator id.
    /// </summary>
    Task<PaymentMethodTerm?> GetPaymentMethodTermAsync(int paymentMethodId, int cardOperatorId);
    Task<List<CardOperator>> GetActiveCardOperatorsAsync();
    Task<CardOperator?> GetCardOperatorByIdAsync(int cardOperatorId);
    Task<CardOperator?> GetCardOperatorByNameAsync(string cardBrand);
    Task<List<CardOperator>> GetActiveCardOperatorsByPaymentMethodAsync(int paymentMethodId);
    /// <summary>
    /// posId defaults to null, so the same call can be made with or without a specific device.
    /// </summary>
    Task<List<Pos>> GetLinkedPosAsync(int? posId = null);
    Task<bool> CardOperatorExistsAsync(int cardOperatorId);
    /// <summary>
    /// Takes both an optional operator id and a brand name, so a caller can match on either one.
    /// </summary>
    Task<CardOperator?> GetCardOperatorByCodeOrNameAsync(int? cardOperatorId, string cardBrand);
    Task<List<Payment>> GetPaymentsByOrderIdAsync(int orderId);
    Task<Payment?> GetPaymentByIdAsync(int paymentId);
    Task UpdatePaymentAsync(Payment payment);
}

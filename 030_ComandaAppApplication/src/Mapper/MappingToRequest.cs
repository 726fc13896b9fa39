/*
 * Turns an incoming payment-creation request into the DTO passed on further, copying the order
 * fields and converting its single payment item through the private overload below.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;

namespace ComandaApp.Application.Mapper;

public static class MappingToRequest
{
    public static CreatePaymentsRequestDto ToRequest(this CreatePaymentRequest req)
    {
        return new CreatePaymentsRequestDto
        {
            OrderId = req.OrderId,
            TotalValue = req.TotalValue,
            PaymentItem = req.PaymentItem.ToRequest()
        };
    }

    private static PaymentItemDto ToRequest(this PaymentItemRequest req)
    {
        // NsuTransaction stays null unless the text is non-blank and made only of digits, so
        // "00123" becomes 123 while "12-3" yields null. All-digit text too large for a long makes
        // long.Parse throw.
        long? nsuTransaction = null;
        if (!string.IsNullOrWhiteSpace(req.NsuTransaction))
        {
            if (req.NsuTransaction.All(char.IsDigit))
            {
                nsuTransaction = long.Parse(req.NsuTransaction);
            }
        }
        // OriginIdentifier is cast straight to PaymentOriginType, so any numeric value passes
        // through even when no enum member matches it.
        return new PaymentItemDto
        {
            PaymentMethodId = req.PaymentMethodId,
            CardOperatorId = req.CardOperatorId,
            AuthorizationNumber = req.AuthorizationNumber,
            NsuTransaction = nsuTransaction,
            PosId = req.PosId,
            Value = req.Value,
            OriginIdentifier = (PaymentOriginType)req.OriginIdentifier
        };
    }
}

/*
 * Order rules that enforce constraints or derive values from order data. Complement validation,
 * detection of pending processing by tag, and classification of a document number by its length
 * each stand alone. The tip split and the closing check for a payment's authorization number do
 * the same, and the checks raise BadRequest ConsumerExceptions built from resource messages.
 */
using ComandaApp.Domain.Common.Mapper;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Exception;
using System.Globalization;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class OrderExtensions
    {
        public static void ValidateItemComplements(this OrderItem mainItem, List<OrderItem> allOrderItems)
        {
            // Only live (undeleted) complement items attached to this main item are checked. Each
            // must have a positive quantity and no live child items of its own, and the first one
            // that fails throws.
            var complements = allOrderItems
                .Where(i => i.ParentId == mainItem.Id && !i.DeleteDate.HasValue && i.OrderItemTypeId == (int)OrderItemTypes.Complement)
                .ToList();

            foreach (var complement in complements)
            {
                if (complement.Quantity <= 0)
                    throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.ORDER_COMPLEMENT_INVALID_QUANTITY, complement.ProductName));

                if (allOrderItems.Where(i => i.ParentId == complement.Id && !i.DeleteDate.HasValue).ToList().Count > 0)
                    throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.ORDER_COMPLEMENT_MUST_NOT_HAVE_ANY_CHILD_ITEMS, complement.ProductName));
            }
        }

        /// <summary>
        /// A null tag is treated as empty and so never counts as pending.
        /// </summary>
        public static bool HasPendingProcessing(this Order order) => new[] { "M-NV", "M-P2" }.Contains(order.Tag ?? "");

        public static DocumentTypes VerifyDocument(short? recipientDocumentTypeId, string taxId)
        {
            var documentNumber = taxId.FormatNumber();

            if (string.IsNullOrWhiteSpace(documentNumber)) return DocumentTypes.None;
            // Type 3 returns ForeignId whatever the length, but only after a non-blank number has
            // been confirmed. Otherwise 11 digits means Cpf, 14 means Cnpj, and any other length
            // gives None.
            if (recipientDocumentTypeId == 3) return DocumentTypes.ForeignId;

            return documentNumber.Length switch
            {
                11 => DocumentTypes.Cpf,
                14 => DocumentTypes.Cnpj,
                _ => DocumentTypes.None
            };
        }

        public static TipCalculationResult CalculateTipValues(TipConfigurationResult tipConfig, decimal? serviceValue, decimal? itemsValue)
        {
            TipCalculationResult result = new TipCalculationResult();

            try
            {
                var valueTip = serviceValue.GetValueOrDefault();
                // The normal part is items value times the percentage limit, truncated to 2
                // places. Example: items 123.45 at 10 gives 12.345, which truncates to 12.34.
                var valueTipNormal = DecimalExtensions.Truncate(itemsValue.GetValueOrDefault() * (tipConfig.TipPercentageLimit / 100), 2);

                // With service 0 both parts end as 0. Service 10 caps the normal part at 10,
                // leaving excess 0. Service 12.38 is within 0.05 of 12.34, so it is all normal.
                // Service 15 gives normal 12.34 and excess 2.66.
                if (valueTip == 0.00m)
                {
                    valueTipNormal = 0;
                }
                else if (valueTipNormal > valueTip)
                {
                    valueTipNormal = valueTip;
                }
                else if (valueTip != valueTipNormal && Math.Abs(valueTip - valueTipNormal) <= 0.05m)
                {
                    valueTipNormal = valueTip;
                }

                result.ValorNormal = valueTipNormal;
                result.ValorExcedente = valueTip - valueTipNormal;
            }
            catch (ConsumerException _)
            {
                result.ValorNormal = 0;
                result.ValorExcedente = 0;
            }

            return result;
        }

        public static void ValidatePaymentToClosed(this Payment payment)
        {
            var paymentMethodsOnRequest = new List<int> { 3, 4, 10, 11, 18, 21 };
            // Methods 3, 4, 10, 11, 18 and 21 need an authorization number. The error message
            // reads PaymentMethod and CardOperator, so both must be populated, and the value is
            // formatted as pt-BR currency.
            if (paymentMethodsOnRequest.Contains(payment.PaymentMethodId) && string.IsNullOrWhiteSpace(payment.CardAuthorizationNumber))
                throw ConsumerException.BadRequest(string.Format(
                    ResourceErrorMessages.AUTHORIZATION_NUMBER_REQUIRED_VALIDATE,
                    payment.PaymentMethod.Description,
                    payment.CardOperator.Name,
                    payment.Value.GetValueOrDefault().ToString("C", new CultureInfo("pt-BR"))));
        }
    }
}

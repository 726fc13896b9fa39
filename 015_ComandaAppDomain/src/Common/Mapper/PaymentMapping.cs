/*
 * Converts between payment entities and API DTOs. Order payment responses combine a financial
 * summary with a per-payment list, and payment type listings attach requirements, card operators
 * and POS terminals by method ID. Incoming payment requests become Payment entities, and a payment
 * becomes a cash register operation. Missing navigation data is replaced with defaults such as
 * "N/A", 0 or DateTime.MinValue.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Common.Mapper
{
    public static class PaymentMapping
    {
        /// <summary>
        /// Maps an order with its payments to the response DTO
        /// </summary>
        public static OrderPaymentResponseDto ToOrderPaymentResponseDto(this Order order, List<Payment> payments, CampaignContact campaignContact)
        {
            // The summary and the payment list are built from the same payments list, so the
            // totals agree with the rows returned.
            return new OrderPaymentResponseDto
            {
                OrderId = order.Id,
                OrderNumber = order.Number,
                Summary = ToOrderSummaryPaymentDto(order, payments, campaignContact),
                Payments = payments.Select(payment => ToOrderPaymentsResponseDto(payment)).ToList()
            };
        }

        /// <summary>
        /// Maps order financial summary to OrderSummaryPaymentDto
        /// </summary>
        private static OrderSummaryPaymentDto ToOrderSummaryPaymentDto(this Order order, List<Payment> payments, CampaignContact campaignContact)
        {
            // Payments with a null Value add nothing to TotalPaid. Example: total 100 with
            // payments 30 and 50 leaves 20 to pay, and overpaying makes RemainingToPay negative.
            // CashbackBalance is 0 when there is no campaign contact.
            var summary = new OrderSummaryPaymentDto
            {
                ItemsValue = order.ItemsTotal,
                ServiceValue = order.ServiceFeeTotal,
                TotalValue = order.TotalValue,
                TotalPaid = payments.Sum(p => p.Value),
                RemainingToPay = order.TotalValue - payments.Sum(p => p.Value),
                DiscountTotal = order.DiscountTotal ?? 0,
                CashbackBalance = campaignContact?.CurrentBalance ?? 0
            };

            return summary;
        }

        /// <summary>
        /// Maps a payment entity to OrderPaymentsResponseDto with complete payment information
        /// </summary>
        private static OrderPaymentsResponseDto ToOrderPaymentsResponseDto(this Payment payment)
        {
            // Origin falls back to the PDV description when the observation is blank, and the
            // attendant falls back from contact name to username to "N/A".
            return new OrderPaymentsResponseDto
            {
                PaymentId = payment.Id,
                PaymentMethod = payment.PaymentMethod?.Description ?? "N/A",
                Value = payment.Value ?? 0,
                CashRegisterId = payment.CashRegisterId ?? 0,
                AttendantName = GetAttendantName(payment),
                PaymentDate = payment.PaymentDate ?? DateTime.MinValue,
                Origin = DeterminePaymentOrigin(payment.Observation),
                CardOperatorName = payment.CardOperator?.Name,
                AuthorizationNumber = payment.CardAuthorizationNumber,
                TransactionNsu = payment.TransactionNsu,
                PosId = payment.PosId,
                PosName = payment.Pos?.Name
            };
        }

        public static PaymentTypesResponseDto ToPaymentTypesResponseDto(
            this IEnumerable<PaymentMethod> paymentMethods,
            List<PaymentMethodTerm> paymentTerms,
            List<Pos> posList,
            Dictionary<int, PaymentRequirementsDto> requirementsDict)
        {
            var response = new PaymentTypesResponseDto();

            var paymentMethodsList = paymentMethods;

            // Each method gets its own requirements, or a new default object when the dictionary
            // lacks its ID. Card operators are attached only for IDs 3, 4, 10, 11 and 18. PosList
            // belongs to the whole response and is reassigned from the same list each time one of
            // IDs 3, 4, 10 or 11 appears; if none appears, it keeps its initial value.
            foreach (var payment in paymentMethodsList)
            {
                var paymentDto = new PaymentsDto
                {
                    PaymentTypeId = payment.Id,
                    Description = payment.Description,
                    Requirements = requirementsDict.GetValueOrDefault(payment.Id, new PaymentRequirementsDto())
                };

                if (HasCardOperators(payment.Id))
                {
                    paymentDto.CardOperators = GetCardOperatorsForPaymentMethod(payment.Id, paymentTerms);
                }

                if (HasPos(payment.Id))
                {
                    response.PosList = MapPosToDto(posList);
                }

                response.Payments.Add(paymentDto);
            }

            return response;
        }

        public static Payment ToPaymentEntity(this CreatePaymentsRequestDto request, int cashierId, DateTime serverDateTime, Station station)
        {
            // Unknown origins fall back to the manual description, and Pix Inter payments then get
            // " Pix Integrado" appended.
            var observation = request.PaymentItem.OriginIdentifier switch
            {
                PaymentOriginType.SmartPosManual => PaymentOriginDescription.SmartPosManual,
                PaymentOriginType.SmartPosCielo => PaymentOriginDescription.SmartPosCielo,
                PaymentOriginType.SmartPosStone => PaymentOriginDescription.SmartPosStone,
                PaymentOriginType.SmartPosIfood => PaymentOriginDescription.SmartPosIfood,
                _ => PaymentOriginDescription.SmartPosManual,
            };

            if (request.PaymentItem.PaymentMethodId == PaymentMethodType.PixInter)
            {
                observation += " Pix Integrado";
            }

            return new Payment
            {
                CashRegisterId = cashierId,
                OrderId = request.OrderId,
                PaymentDate = serverDateTime,
                CreditDate = serverDateTime.Date,
                AccountCategoryId = AccountCategories.SalesReceipts,
                PaymentMethodId = request.PaymentItem.PaymentMethodId,
                Value = request.PaymentItem.Value,
                CardOperatorId = request.PaymentItem.CardOperatorId.GetValueOrDefault() != 0 ? (short?)request.PaymentItem.CardOperatorId : null,
                CardAuthorizationNumber = request.PaymentItem.AuthorizationNumber,
                TransactionNsu = request.PaymentItem.NsuTransaction,
                InstallmentNumber = 1,
                Observation = observation,
                StationId = station.Id,
                Prepaid = "0",
                PaymentIntegration = (short?)(request.PaymentItem.IsIntegratedPayment ? 1 : 0)
            };
        }

        public static CashRegisterOperation ToCashRegisterOperation(this Payment payment, int cashRegisterId, DateTime serverDateTime, string observation)
        {
            // The payment's value becomes the operation's exit value, with Type fixed to 'E' and
            // the caller's observation.
            return new CashRegisterOperation
            {
                CashRegisterId = cashRegisterId,
                PaymentMethodId = payment.PaymentMethodId,
                OperationDate = serverDateTime,
                ExitValue = payment.Value,
                Type = 'E',
                Observation = observation
            };
        }

        private static string GetAttendantName(Payment payment)
        {
            if (payment.CashRegister?.User?.Contact?.Name != null)
            {
                return payment.CashRegister.User.Contact.Name;
            }

            if (payment.CashRegister?.User?.Username != null)
            {
                return payment.CashRegister.User.Username;
            }

            return "N/A";
        }

        private static string DeterminePaymentOrigin(string? observation)
        {
            if (string.IsNullOrWhiteSpace(observation))
            {
                return PaymentOriginDescription.PDV;
            }
            return observation;
        }

        private static List<CardOperatorDto> GetCardOperatorsForPaymentMethod(int paymentMethodId, List<PaymentMethodTerm> paymentTerms)
        {
            // Terms without a card operator are skipped and the rest are ordered by operator ID.
            // An operator that appears on several terms for the same method is listed once per
            // term.
            var relevantTerms = paymentTerms.Where(pt => pt.PaymentMethodId == paymentMethodId).ToList();

            var cardOperators = new List<CardOperatorDto>();
            foreach (var pt in relevantTerms)
            {
                if (pt.CardOperator != null)
                {
                    cardOperators.Add(new CardOperatorDto
                    {
                        CardOperatorId = pt.CardOperator.Id,
                        Name = pt.CardOperator.Name
                    });
                }
            }

            return cardOperators.OrderBy(co => co.CardOperatorId).ToList();
        }

        private static bool HasCardOperators(int paymentMethodId)
        {
            // This ID set matches HasPos plus 18, so method 18 lists card operators without
            // triggering the POS list.
            return paymentMethodId == 3
                || paymentMethodId == 4
                || paymentMethodId == 10
                || paymentMethodId == 11
                || paymentMethodId == 18;
        }

        private static bool HasPos(int paymentMethodId)
        {
            return paymentMethodId == 3
                || paymentMethodId == 4
                || paymentMethodId == 10
                || paymentMethodId == 11;
        }

        private static List<PosDto> MapPosToDto(List<Pos> posList)
        {
            return posList.Select(pos => new PosDto
            {
                PosId = pos.Id,
                Name = pos.Name
            }).ToList();
        }
    }
}

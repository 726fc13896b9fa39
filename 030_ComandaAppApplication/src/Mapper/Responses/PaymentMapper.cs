/*
 * Converts between payment entities and the API's payment contracts. For reading,
 * ToOrderPaymentResponseDto combines an order, its payments and an optional cashback contact into
 * a summary plus one line per payment. ToPaymentTypesResponseDto lists payment methods with their
 * requirements, card operators and POS terminals. For writing, ToPaymentEntity turns a create
 * request into a Payment whose Observation holds the origin, which DeterminePaymentOrigin reads
 * back. ToCashRegisterOperation records a payment as a cash register exit.
 */
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;

namespace ComandaApp.Application.Mapper.Responses
{
    public static class PaymentMapper
    {
        public static OrderPaymentResponse ToOrderPaymentResponseDto(this Order order, 
            List<Payment> payments, 
            CampaignContact? campaignContact, 
            bool isProcessing)
        {
            // The same payments list feeds both the summary totals and the per-payment lines, so
            // the two always describe the same payments.
            var orderPaymentDto = new OrderPaymentResponse
            {
                OrderId = order.Id,
                OrderNumber = order.Number,
                IsProcessing = isProcessing,
                Summary = ToOrderSummaryPaymentDto(order, payments, campaignContact),
                Payments = payments.Select(payment => ToOrderPaymentsResponseDto(payment)).ToList(),
            };

            return orderPaymentDto;
        }

        private static OrderSummaryPayment ToOrderSummaryPaymentDto(this Order order, 
            List<Payment> payments,
            CampaignContact? campaignContact)
        {            
            // Sum skips null payment values and returns 0 for an empty list. Remaining is total
            // minus paid: a total of 100 with payments of 30 and 50 gives 80 paid and 20
            // remaining, and an overpayment yields a negative remainder.
            var orderSumaryPaymentDto = new OrderSummaryPayment
            {
                ItemsValue = order.ItemsTotal,
                ServiceValue = order.ServiceFeeTotal,
                TotalValue = order.TotalValue,
                TotalPaid = payments.Sum(p => p.Value),
                RemainingToPay = order.TotalValue - payments.Sum(p => p.Value),
                DiscountTotal = order.DiscountTotal ?? 0,
                CashbackBalance = campaignContact?.CurrentBalance ?? 0,
            };

            return orderSumaryPaymentDto;
        }

        private static PaymentResponse ToOrderPaymentsResponseDto(this Payment payment)
        {
            // Missing data gets fixed fallbacks: "N/A" for the method description and the
            // attendant, 0 for the value and the cash register, and DateTime.MinValue for an
            // absent payment date.
            var orderPaymentsDto = new PaymentResponse
            {
                PaymentId = payment.Id,
                PaymentMethodDescription = payment.PaymentMethod?.Description ?? "N/A",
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

            return orderPaymentsDto;
        }        

        public static PaymentTypesResponse ToPaymentTypesResponseDto(this IEnumerable<PaymentMethod> paymentMethods,
            List<PaymentMethodTerm> paymentTerms,
            List<Pos> posList,
            Dictionary<int, PaymentRequirementsResponse> requirementsDict)
        {
            var response = new PaymentTypesResponse();

            foreach (var paymentMethod in paymentMethods)
            {
                // A method without an entry in requirementsDict gets a fresh, empty requirements
                // object instead of null.
                var paymentDto = new PaymentsResponse
                {
                    PaymentTypeId = paymentMethod.Id,
                    Description = paymentMethod.Description,
                    Requirements = requirementsDict.GetValueOrDefault(paymentMethod.Id, new PaymentRequirementsResponse()) // Início a etapa de enriquecimento dos dados
                };

                if (HasCardOperators(paymentMethod.Id))
                {
                    paymentDto.CardOperators = GetCardOperatorsForPaymentMethod(paymentMethod.Id, paymentTerms);
                }

                // PosList sits on the response rather than on each method. It is assigned the full
                // POS list whenever any card or voucher method appears, and it is not assigned at
                // all when none does.
                if (HasPos(paymentMethod.Id))
                {
                    response.PosList = MapPosToDto(posList);
                }

                response.Payments.Add(paymentDto);
            }

            return response;
        }

        public static Payment ToPaymentEntity(this CreatePaymentsRequestDto request, int cashierId, DateTime serverDateTime, Station station)
        {
            // An unknown origin identifier falls back to the manual SmartPos description.
            string origin = request.PaymentItem.OriginIdentifier switch
            {
                PaymentOriginType.SmartPosManual => PaymentOriginDescription.SmartPosManual,
                PaymentOriginType.SmartPosCielo => PaymentOriginDescription.SmartPosCielo,
                PaymentOriginType.SmartPosStone => PaymentOriginDescription.SmartPosStone,
                PaymentOriginType.SmartPosIfood => PaymentOriginDescription.SmartPosIfood,
                PaymentOriginType.SmartPosPagBank => PaymentOriginDescription.SmartPosPagBank,
                PaymentOriginType.SmartPosGetnet => PaymentOriginDescription.SmartPosGetnet,
                PaymentOriginType.SmartPosMercadoPago => PaymentOriginDescription.SmartPosMercadoPago,
                _ => PaymentOriginDescription.SmartPosManual
            };

            // A PixInter payment gets " Pix Integrado" appended to whatever origin description was
            // chosen above.
            if (request.PaymentItem.PaymentMethodId == PaymentMethodType.PixInter) // Pix
            {
                origin += " Pix Integrado";
            }

            // CreditDate keeps only the date part of the server time, and a CardOperatorId of null
            // or 0 is stored as null. PaymentIntegration is 1 only when IsIntegratedPayment is
            // true, so null counts as 0.
            var paymentEntity = new Payment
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
                Observation = origin,
                StationId = station.Id,
                Prepaid = "0",
                PaymentIntegration = (short?)(request.PaymentItem.IsIntegratedPayment == true ? 1 : 0)
            };

            return paymentEntity;
        }

        public static CashRegisterOperation ToCashRegisterOperation(this Payment payment, int cashRegisterId, DateTime serverDateTime, string observation)
        {
            // The payment value is written as ExitValue with type 'E', and the cash register comes
            // from the parameter rather than from the payment.
            CashRegisterOperation cashRegisterOperation = new()
            {
                CashRegisterId = cashRegisterId,
                PaymentMethodId = payment.PaymentMethodId,
                OperationDate = serverDateTime,
                ExitValue = payment.Value,
                Type = 'E',
                Observation = observation
            };

            return cashRegisterOperation;
        }

        // ---- Métodos auxiliares ----
        private static string GetAttendantName(Payment payment)
        {
            // Prefers the user's contact name, then the username, and returns "N/A" when the cash
            // register, the user or both names are missing.
            if (payment.CashRegister?.User?.Contact?.Name != null)
                return payment.CashRegister.User.Contact.Name;

            if (payment.CashRegister?.User?.Username != null)
                return payment.CashRegister.User.Username;

            return "N/A";
        }

        private static string DeterminePaymentOrigin(string? observation)
        {
            // A blank observation reads as the manual SmartPos origin. Any other text, including
            // an origin carrying the Pix suffix, is returned unchanged.
            if (string.IsNullOrWhiteSpace(observation))
                return PaymentOriginDescription.SmartPosManual;

            return observation;
        }

        private static List<CardOperatorResponse> GetCardOperatorsForPaymentMethod(int paymentMethodId, List<PaymentMethodTerm> paymentTerms)
        {
            var terms = paymentTerms.Where(pt => pt.PaymentMethodId == paymentMethodId).ToList();
            var operators = new List<CardOperatorResponse>();

            // Terms without a card operator are skipped, and each remaining term yields one entry,
            // so an operator linked by two terms of this method appears twice. The result is
            // sorted by operator id.
            foreach (var term in terms)
            {
                if (term.CardOperator != null)
                {
                    operators.Add(new CardOperatorResponse
                    {
                        CardOperatorId = term.CardOperator.Id,
                        Name = term.CardOperator.Name
                    });
                }
            }

            return operators.OrderBy(co => co.CardOperatorId).ToList();
        }

        private static bool HasCardOperators(int paymentMethodId)
        {
            // Pix counts here but not in HasPos, so Pix lists card operators without triggering
            // the POS list.
            return paymentMethodId is PaymentMethodType.Credito or PaymentMethodType.Debito or PaymentMethodType.VoucherAlimentacao or PaymentMethodType.ValeRefeicao or PaymentMethodType.Pix;
        }

        private static bool HasPos(int paymentMethodId)
        {
            return paymentMethodId is PaymentMethodType.Credito or PaymentMethodType.Debito or PaymentMethodType.VoucherAlimentacao or PaymentMethodType.ValeRefeicao;
        }

        private static List<PosResponse> MapPosToDto(List<Pos> posList)
        {
            // Every POS is mapped, with no filtering by payment method.
            return posList.Select(pos => new PosResponse
            {
                PosId = pos.Id,
                Name = pos.Name
            }).ToList();
        }
    }
}

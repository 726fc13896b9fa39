/*
 * Applies order-level rules: checking the complements attached to an order item, detecting orders
 * still being processed, classifying a tax document, and splitting a service charge into a normal
 * tip and an excess. IsProcessingByAgent builds on HasPendingProcessing, while the other methods
 * stand alone.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Aggregates;
using ComandaApp.Exception;

namespace ComandaApp.Application.Common.Extensions
{
    public static class OrderExtensions
    {
        public static void ValidateItemComplements(this OrderItem mainItem, List<OrderItem> allOrderItems)
        {        
            // Busca complementos dentro da lista de itens existentes na comanda (controle em memória)
            var complements = allOrderItems.Where(i => i.ParentId == mainItem.Id
                                                    && !i.DeleteDate.HasValue
                                                    && i.OrderItemTypeId == (short)OrderItemTypes.Complement).ToList();

            // Only live, direct complements of mainItem are checked. Each must have a positive
            // quantity and no live children of any item type, so complements never nest below one
            // level.
            foreach (var complement in complements)
            {
                if (complement.Quantity <= 0)
                {
                    throw ConsumerException.BadRequest(string.Format(
                        ResourceErrorMessages.ORDER_COMPLEMENT_INVALID_QUANTITY,
                        complement.ProductName));
                }

                // Verifica se este complemento possui filhos (braço operacional)
                var subChildrenInMemories = allOrderItems.Where(i => i.ParentId == complement.Id 
                                                                  && !i.DeleteDate.HasValue).ToList();

                if (subChildrenInMemories.Count > 0)
                {
                    throw ConsumerException.BadRequest(string.Format(
                        ResourceErrorMessages.ORDER_COMPLEMENT_MUST_NOT_HAVE_ANY_CHILD_ITEMS, 
                        complement.ProductName));
                }
            }
        }

        public static bool HasPendingProcessing(this Order order)
        {
            // A null Tag is treated as empty, so it never counts as pending.
            string[] pendingTags = { "M-NV", "M-P2" };
            return pendingTags.Contains(order.Tag ?? "");
        }

        public static bool IsProcessingByAgent(this Order order, bool hasPendingKitchenPrinting)
        {
            return hasPendingKitchenPrinting || HasPendingProcessing(order);
        }

        public static DocumentTypes VerifyDocument(short? recipientDocumentTypeId, string taxId)
        {
            var documentCpfCnpj = StringExtensions.FormatDocument(taxId);

            if (string.IsNullOrWhiteSpace(documentCpfCnpj))
                return DocumentTypes.None;

            // Id 3 is checked only after the formatted document proves non-blank, so an empty
            // document gives None even when the id is 3.
            if (recipientDocumentTypeId == 3)
                return DocumentTypes.ForeignId;

            // Length alone decides: 11 characters gives Cpf, 14 gives Cnpj, and any other length
            // gives None.
            return documentCpfCnpj.Length switch
            {
                11 => DocumentTypes.Cpf,
                14 => DocumentTypes.Cnpj,
                _ => DocumentTypes.None
            };
        }

        public static TipCalculationAggregates CalculateTipValues(TipConfigurationAggregates tipConfig, decimal? serviceValue, decimal? itemsValue)
        {
            var tipCalculation = new TipCalculationAggregates();
            try
            {
                decimal serviceValueRounded = serviceValue ?? 0;
                decimal percentageLimit = tipConfig.TipPercentageLimit;
                // The allowed tip is the items value times the percentage limit, cut to two
                // places; for example, items worth 100 at a limit of 10 give 10.00.
                decimal calculatedTipNormal = ((itemsValue ?? 0) * (percentageLimit / 100)).Truncate(2);

                // Three outcomes are possible. No service charge means no tip. A charge below the
                // allowed tip caps the tip at the charge, so 8 gives tip 8 and excess 0. A charge
                // above the allowed tip by at most 0.05 is taken whole, so 10.04 gives tip 10.04.
                if (serviceValueRounded == 0)
                {
                    calculatedTipNormal = 0;
                }
                else if (calculatedTipNormal > serviceValueRounded)
                {
                    calculatedTipNormal = serviceValueRounded;
                }
                else if (serviceValueRounded != calculatedTipNormal)
                {
                    var difference = Math.Abs(serviceValueRounded - calculatedTipNormal);

                    if (difference <= 0.05m)
                        calculatedTipNormal = serviceValueRounded;
                }

                // Define os valores finais no objeto de retorno
                tipCalculation.NormalValue = calculatedTipNormal;
                // The part of the charge beyond the normal tip is reported as excess; a charge of
                // 12 with a tip of 10 gives an excess of 2.
                tipCalculation.ExcessValue = serviceValueRounded - calculatedTipNormal;
            }
            catch (ConsumerException)
            {
                tipCalculation.NormalValue = 0;
                tipCalculation.ExcessValue = 0;
            }

            return tipCalculation;
        }
    }
}

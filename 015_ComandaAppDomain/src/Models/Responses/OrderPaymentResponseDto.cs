/*
 * Response models for an order's payment screen, holding the order id and number, a financial
 * summary, the document types offered and the payments already registered. OrderPaymentResponseDto
 * holds the other three types, and its nested object and lists start non-null. Every summary
 * amount is nullable, so a missing figure stays apart from zero.
 */
using System;
using System.Collections.Generic;

namespace ComandaApp.Domain.Models.Responses
{
    public class OrderPaymentResponseDto
    {
        public int OrderId { get; set; }
        public int? OrderNumber { get; set; }
        public OrderSummaryPaymentDto Summary { get; set; } = new();
        public List<DocumentTypesDto> Documents { get; set; } = [];
        public List<OrderPaymentsResponseDto> Payments { get; set; } = [];
    }

    /// <summary>
    /// Holds the same totals as the order detail summary plus a cashback balance, all nullable.
    /// </summary>
    public class OrderSummaryPaymentDto
    {
        public decimal? ItemsValue { get; set; }
        public decimal? ServiceValue { get; set; }
        public decimal? TotalValue { get; set; }
        public decimal? DiscountTotal { get; set; }
        public decimal? TotalPaid { get; set; }
        public decimal? RemainingToPay { get; set; }
        public decimal? CashbackBalance { get; set; }
    }

    public class DocumentTypesDto
    {
        public int Id { get; set; }
        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// One registered payment with its method, value, attendant, origin and cash register. The
    /// payment date, card operator, authorization number, NSU and POS fields are nullable.
    /// </summary>
    public class OrderPaymentsResponseDto
    {
        public int PaymentId { get; set; }
        public string PaymentMethod { get; set; } = string.Empty;
        public decimal Value { get; set; }
        public string AttendantName { get; set; } = string.Empty;
        public string Origin { get; set; } = string.Empty;
        public int CashRegisterId { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string? CardOperatorName { get; set; }
        public string? AuthorizationNumber { get; set; }
        public long? TransactionNsu { get; set; }

        /// <summary>
        /// ID do POS (maquininha de cartão) - apenas para pagamentos via cartão
        /// </summary>
        public int? PosId { get; set; }

        /// <summary>
        /// Nome do POS para exibição
        /// </summary>
        public string? PosName { get; set; }
    }
}

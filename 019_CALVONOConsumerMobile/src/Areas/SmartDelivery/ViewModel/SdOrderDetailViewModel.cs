/*
 * Shapes one order's detail for the SmartDelivery screen. ConvertFrom copies the service response
 * and normalizes the origin and delivery-man fields. Computed properties then turn the raw times
 * and prices into display strings and progress-step CSS classes. The service data feeds the stored
 * properties, and the view reads the formatted ones.
 */
using Consumer.Services.SmartDeliveryV2.Models;
using System;
using System.Web;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdOrderDetailViewModel
    {
        public int orderId { get; set; }

        public string orderCustomerName { get; set; }
        public string orderCustomerPhone { get; set; }
        public string orderCustomerEmail { get; set; }
        public string orderAddress { get; set; }
        public string orderOrigin { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }

        public string orderDeliveryMan { get; set; }

        public DateTime orderCreatedDateTime { get; set; }

        public DateTime? orderPreparationDateTime { get; set; }

        public DateTime? orderPreparationLimitDateTime { get; set; }

        public DateTime? orderDispatchDateTime { get; set; }

        public DateTime? orderDispatchLimitDateTime { get; set; }

        public DateTime? orderDeliveryDateTime { get; set; }

        public DateTime? orderDeliveryLimitDateTime { get; set; }


        public decimal orderSubtotalPrice { get; set; }
        public decimal orderDeliveryFee { get; set; }
        public decimal orderTotalPrice { get; set; }


        /// <summary>
        /// The date is shown as day/month/year; 5 March 2024 gives 05/03/2024.
        /// </summary>
        public string orderCreatedDateFormatted => orderCreatedDateTime.ToString("dd/MM/yyy");

        /// <summary>
        /// The format is 24-hour with a literal h; 14:05 gives "14h05".
        /// </summary>
        public string orderCreatedTimeFormatted => orderCreatedDateTime.ToString("HH'h'mm");

        /// <summary>
        /// A missing step time becomes an empty string rather than null, and the same holds for the
        /// other step and limit times below.
        /// </summary>
        public string orderPreparationTimeFormatted => orderPreparationDateTime?.ToString("HH'h'mm") ?? "";

        public string orderPreparationLimitTimeFormatted => orderPreparationLimitDateTime?.ToString("HH'h'mm") ?? "";

        public string orderDispatchTimeFormatted => orderDispatchDateTime?.ToString("HH'h'mm") ?? "";

        public string orderDispatchLimitTimeFormatted => orderDispatchLimitDateTime?.ToString("HH'h'mm") ?? "";

        public string orderDeliveryTimeFormatted => orderDeliveryDateTime?.ToString("HH'h'mm") ?? "";

        public string orderDeliveryLimitTimeFormatted => orderDeliveryLimitDateTime?.ToString("HH'h'mm") ?? "";


        /// <summary>
        /// N2 keeps two decimals with the current culture's separators; 1234.5 gives "1,234.50"
        /// under en-US.
        /// </summary>
        public string orderSubtotalPriceFormatted => orderSubtotalPrice.ToString("N2");
        public string orderDeliveryFeeFormatted => orderDeliveryFee.ToString("N2");
        public string orderTotalPriceFormatted => orderTotalPrice.ToString("N2");


        /// <summary>
        /// Creation is always active. Each later step is "active" once its time is set, and "next"
        /// when the previous step has a time. Preparation is never "future"; the later steps are
        /// "future" when the previous step has none. With preparation set and dispatch unset,
        /// dispatch is "next" and delivery is "future".
        /// </summary>
        public string orderCreatedCssClass => "active";
        public string orderPreparationCssClass => orderPreparationDateTime.HasValue ? "active" : "next";
        public string orderDispatchCssClass => !orderDispatchDateTime.HasValue ? orderPreparationDateTime.HasValue ? "next" : "future" : "active";
        public string orderDeliveryCssClass => !orderDeliveryDateTime.HasValue ? orderDispatchDateTime.HasValue ? "next" : "future" : "active";

        /// <summary>
        /// Copies the service response field by field; only origin and delivery man are changed on
        /// the way.
        /// </summary>
        public static SdOrderDetailViewModel ConvertFrom(SdOrderDetailResponse pedido)
        {
            return new SdOrderDetailViewModel()
            {
                orderId = pedido.orderId,
                orderCreatedDateTime = pedido.orderCreatedDateTime,
                orderCustomerName = pedido.orderCustomerName,
                orderCustomerEmail = pedido.orderCustomerEmail,
                orderCustomerPhone = pedido.orderCustomerPhone,
                orderOrigin = pedido.orderOrigin.Replace(" ", "").Replace("App/Site", "").ToLower(),
                orderAddress = pedido.orderAddress,
                lat = pedido.lat,
                lng = pedido.lng,
                orderDeliveryMan = pedido.orderDeliveryMan ?? "Não atribuído",
                orderDeliveryDateTime = pedido.orderDeliveryDateTime,
                orderDeliveryLimitDateTime = pedido.orderDeliveryLimitDateTime,
                orderDispatchDateTime = pedido.orderDispatchDateTime,
                orderDispatchLimitDateTime = pedido.orderDispatchLimitDateTime,
                orderPreparationDateTime = pedido.orderPreparationDateTime,
                orderPreparationLimitDateTime = pedido.orderPreparationLimitDateTime,
                orderDeliveryFee = pedido.orderDeliveryFee,
                orderSubtotalPrice = pedido.orderSubtotalPrice,
                orderTotalPrice = pedido.orderTotalPrice,
            };
        }
    }
}

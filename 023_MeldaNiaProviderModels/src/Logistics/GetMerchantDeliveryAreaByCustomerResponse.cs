/*
 * Response describing one delivery area: its ids, name, price, delivery time in minutes and an
 * optional temporary pause window.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetMerchantDeliveryAreaByCustomerResponse : Response
    {    
        public string Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int DeliveryTimeMinutes { get; set; }
        /// <summary>
        /// Both pause bounds are nullable, so either end of the window may be missing.
        /// </summary>
        public DateTime? TemporaryPauseStart { get; set; }
        public DateTime? TemporaryPauseEnd { get; set; }
    }
}

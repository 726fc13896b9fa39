/*
 * Carries a merchant as the benefits service returns it, on the shared Response base: its
 * identity, status, promotion flag and promotions.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class MerchantResponse : Response
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string SubscriptionCustomerId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool ShowPromotions { get; set; }
        public string Status { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// This is nullable, unlike CreatedAt, which reads as DateTime.MinValue when it is never
        /// set.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
        public IEnumerable<Promotion> Promotions { get; set; }
    }
}

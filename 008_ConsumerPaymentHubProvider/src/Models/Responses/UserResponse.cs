/*
 * PaymentHub user with its contact data, the merchant and app it belongs to, and its linked
 * integration providers.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class UserResponse : Response
    {
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so a user may come without an external id.
        /// </summary>
        public int? ExternalId { get; set; }
        public string App { get; set; }
        public string MerchantId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Document { get; set; }
        public string Phone { get; set; }
        public List<UserIntegrationProvider> Providers { get; set; }
    }
}

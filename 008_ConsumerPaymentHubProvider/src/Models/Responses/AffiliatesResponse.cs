/*
 * A Response holding a list of Affiliate entries under Companies, which is null until assigned.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class AffiliatesResponse : Response
    {
        public List<Affiliate> Companies { get; set; }
    }
}

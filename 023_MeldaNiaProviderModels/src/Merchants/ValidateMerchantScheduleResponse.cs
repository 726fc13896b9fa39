/*
 * Response echoing the merchant id and the requested date and time, together with an IsValid
 * result.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Merchants
{
    public class ValidateMerchantScheduleResponse : Response
    {
        public string MerchantId { get; set; }

        public DateTime ScheduleDateTime { get; set; }
        
        public bool IsValid { get; set; }
    }
}

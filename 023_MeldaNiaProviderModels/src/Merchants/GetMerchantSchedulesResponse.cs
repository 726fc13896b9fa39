/*
 * Wraps a merchant's schedules as a list of MerchantDateSchedules entries, which is null when
 * absent.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantSchedulesResponse : Response
    {
        public IList<MerchantDateSchedules> Schedules { get; set; }
    }
}

/*
 * One page of PaymentResponse items with page, page size and total count, returned by
 * PaymentService.SearchAsync.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class SearchPaymentResponse : Response
    {
        public int PageSize { get; set; }
        public int Page { get; set; }
        public int Total { get; set; }
        public IEnumerable<PaymentResponse> Items { get; set; }
    }
}

/*
 * One page of UserResponse items with page, page size and total count, returned by
 * UserService.SearchAsync.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class SearchUsersResponse : Response
    {
        public int PageSize { get; set; }
        public int Page { get; set; }
        public int Total { get; set; }
        public IEnumerable<UserResponse> Items { get; set; }
    }
}

/*
 * A Response wrapping a sequence of WithdrawalResponse items, which is null until assigned.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class WithdrawalsResponse : Response
    {
        public IEnumerable<WithdrawalResponse> Items { get; set; }
    }
}

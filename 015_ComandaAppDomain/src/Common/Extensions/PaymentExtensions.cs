/*
 * Payment date and text helpers: AddBusinessDays moves a date forward, skipping weekends, and
 * CreateDeletionObservation builds the resource text recorded when a user deletes a payment from
 * an order.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class PaymentExtensions
    {
        public static DateTime AddBusinessDays(this DateTime date, int days)
        {
            DateTime result = date;
            int addedDays = 0;

            // Counting starts the day after the given date, and only Saturday and Sunday are
            // skipped. For example, Friday plus 1 gives Monday, and zero or negative days return
            // the date unchanged.
            while (addedDays < days)
            {
                result = result.AddDays(1);
                if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                {
                    addedDays++;
                }
            }

            return result;
        }

        public static string CreateDeletionObservation(int userId, Payment payment)
        {
            return string.Format(ResourceErrorMessages.USER_DELETED_PAYMENT_FROM_ORDER_IN_CASHIER, userId, payment.OrderId);
        }
    }
}

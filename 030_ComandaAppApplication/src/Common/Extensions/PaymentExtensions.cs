/*
 * Provides payment helpers: moving a date forward by working days, and building the text recorded
 * when a user deletes a payment from an order.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Exception;

namespace ComandaApp.Application.Common.Extensions
{

    public static class PaymentExtensions
    {
        public static DateTime AddBusinessDays(this DateTime date, int days)
        {
            DateTime result = date;
            int addedDays = 0;

            while (addedDays < days)
            {
                // Weekend days are stepped over without being counted, so Friday plus one gives
                // Monday, and zero or negative days return the date unchanged.
                result = result.AddDays(1);

                if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                {
                    addedDays++;
                }
            }

            return result;
        }

        public static string CreateDeletionObservation(string username, Payment payment)
        {
            return string.Format(ResourceErrorMessages.USER_DELETED_PAYMENT_FROM_ORDER_IN_CASHIER, username, payment.OrderId);
        }
    }
}

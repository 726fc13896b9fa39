/*
 * Lists polling order states. It has the same members and numbers as PollingOrderStatus.
 */
namespace MeldaNia.Provider.Models.Polling
{
    public enum OrderStatus
    {
        Pending = 0,
        Sent = 1,
        Confirmed = 2
    }
}

/*
 * Matches Polling.OrderStatus value for value, so casting through int maps one to the other.
 */
namespace MeldaNia.Provider.Models.Polling
{
    public enum PollingOrderStatus
    {
        Pending = 0,
        Sent = 1,
        Confirmed = 2
    }
}

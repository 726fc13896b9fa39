/*
 * Updates the table status for an order from a requestClosing flag, returning success as a bool.
 */
namespace ComandaApp.Application.UseCases.Tables.UpdateStatus;

public interface IUpdateTableStatusUseCase
{
    Task<bool> Execute(
        int orderId,
        bool requestClosing);
}

/*
 * Contract that updates a block status from an order id and a request-closing flag and returns a
 * boolean.
 */
namespace ComandaApp.Application.UseCases.Tables.Interfaces
{
    public interface IUpdateTableStatusUseCase
    {
        Task<bool> UpdateBlockStatus(int orderId, bool requestClosing);
    }
}

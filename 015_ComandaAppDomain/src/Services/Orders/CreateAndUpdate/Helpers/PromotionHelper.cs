/*
 * Links a promotion to an order item by adding an OrderItemPromotion row and calling
 * SaveChangesAsync right away, so each call persists its link on its own.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;

public class PromotionHelper
{
    private readonly IUnitOfWork _unitOfWork;

    public PromotionHelper(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
    }

    public async Task AddPromotionToItemAsync(int orderItemId, int promotionId)
    {
        var itemPromotion = new OrderItemPromotion
        {
            OrderItemId = orderItemId,
            PromotionId = promotionId
        };

        await _unitOfWork.AddWithoutCommitAsync(itemPromotion);
        await _unitOfWork.SaveChangesAsync();
    }
}

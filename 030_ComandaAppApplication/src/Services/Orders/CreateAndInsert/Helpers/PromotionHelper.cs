using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por gerenciar promoções em itens de pedido.
    /// </summary>
    public class PromotionHelper
    {
        private readonly IUnitOfWork _unitOfWork;

        public PromotionHelper(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Adiciona uma promoção a um item de pedido.
        /// </summary>
        /// <param name="orderItemId">ID do item do pedido</param>
        /// <param name="promotionId">ID da promoção</param>
        public async Task AddPromotionToItemAsync(int orderItemId, int promotionId)
        {
            var orderItemPromotion = new OrderItemPromotion
            {
                OrderItemId = orderItemId,
                PromotionId = promotionId
            };

            // Each call saves immediately, so adding several promotions costs one database round
            // trip apiece.
            await _unitOfWork.AddWithoutCommitAsync(orderItemPromotion);
            await _unitOfWork.SaveChangesAsync();
        }
    }
}

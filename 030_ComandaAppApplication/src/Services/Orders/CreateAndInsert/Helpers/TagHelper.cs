using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Orders;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por gerenciar tags de pedido (identificadores de consumo).
    /// </summary>
    public class TagHelper
    {
        private readonly IReadOnlyOrderRepository _orderRepository;

        public TagHelper(IReadOnlyOrderRepository orderRepository)
        {
            _orderRepository = orderRepository;
        }

        /// <summary>
        /// Atualiza tag do pedido no banco de dados.
        /// </summary>
        /// <param name="orderId">ID do pedido</param>
        /// <param name="newTag">Nova tag</param>
        public async Task UpdateOrderTagAsync(int orderId, string newTag)
        {
            // The true flag is passed through to the repository as is.
            await _orderRepository.UpdateOrderTagAsync(orderId, newTag, true);
        }
    }
}

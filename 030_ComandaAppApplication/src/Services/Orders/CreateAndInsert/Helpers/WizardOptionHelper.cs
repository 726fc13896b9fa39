using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por gerenciar opções de wizard em itens de pedido.
    /// </summary>
    public class WizardOptionHelper
    {
        private readonly IUnitOfWork _unitOfWork;

        public WizardOptionHelper(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Salva opção de wizard para um item de pedido.
        /// </summary>
        /// <param name="orderItemId">ID do item do pedido</param>
        /// <param name="wizardOptionId">ID da opção de wizard</param>
        public async Task SaveOrderItemWizardOptionAsync(int orderItemId, int wizardOptionId)
        {
            // Saved at once on its own, as with promotions; no duplicate check is made here.
            var orderItemWizardOption = new OrderItemWizardOption
            {
                OrderItemId = orderItemId,
                WizardOptionId = wizardOptionId
            };

            await _unitOfWork.AddWithoutCommitAsync(orderItemWizardOption);
            await _unitOfWork.SaveChangesAsync();
        }
    }
}

/*
 * Saves the wizard option chosen for an order item as an OrderItemWizardOption row and commits it
 * at once.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;

public class WizardOptionHelper
{
    private readonly IUnitOfWork _unitOfWork;

    public WizardOptionHelper(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
    }

    public async Task SaveOrderItemWizardOptionAsync(int orderItemId, int? wizardOptionId)
    {
        // Null, zero or negative ids return without adding or saving anything.
        if (!wizardOptionId.HasValue || wizardOptionId.Value <= 0)
        {
            return;
        }

        var entidade = new OrderItemWizardOption
        {
            OrderItemId = orderItemId,
            WizardOptionId = wizardOptionId.Value
        };

        await _unitOfWork.AddWithoutCommitAsync(entidade);
        await _unitOfWork.SaveChangesAsync();
    }
}

/*
 * Rejects an item whose complement list mixes entries with and without a QuestionId. A list where
 * every entry has a question, or where none has one, passes, and so does an empty list.
 */
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    public class ComplementValidationHelper
    {
        public void ValidateComplementSource(CreateOrUpdateOrderItemDto itemDto)
        {
            var hasSimpleComplements = itemDto.Complements.Any(c => c.QuestionId == null);
            var hasWizardComplements = itemDto.Complements.Any(c => c.QuestionId != null);

            // Não pode misturar complementos simples com complementos do wizard
            if (hasSimpleComplements && hasWizardComplements)
            {
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.INVALID_COMPLEMENT_LIST_AND_WIZARDS, itemDto.ProductName));
            }
        }
    }
}

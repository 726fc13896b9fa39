/*
 * Each builder takes one MensagemInfo from the synchronization queue and returns its result
 * wrapped in SingleResponse or ListResponse. The list-returning builders (by product, by question)
 * let one message yield several changes. Every method except CreateDeleteChange picks its entity
 * type from the method itself.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.CatalogoOnline.Models;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;

namespace Consumer.ServiceAbstractions.Services.CatalogoOnline
{
    /// <summary>
    /// Builds the catalog changes (upserts and deletes) from messages of the synchronization queue.
    /// </summary>
    public interface IChangeService
    {
        /// <summary>
        /// This is the only builder that takes the catalog entity name as a string, so one method
        /// serves deletes of any entity type.
        /// </summary>
        SingleResponse<ChangeItem> CreateDeleteChange(MensagemInfo mensagem, string catalogEntity);
        SingleResponse<ChangeItem> CreateCategoryChange(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateSizeTypeChange(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateSizeChange(MensagemInfo mensagem);
        ListResponse<ChangeItem> CreateItemChangesByProduct(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemChangeByProductDetail(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemGroupChangeByWizard(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemGroupDeleteChangeByWizard(MensagemInfo mensagem);
        ListResponse<ChangeItem> CreateItemGroupDeleteChangesByPergunta(MensagemInfo mensagem);
        /// <summary>
        /// Returns ItemGroupPerguntaChange instead of a bare ChangeItem, so each change keeps the
        /// CodigoWizard it was built from.
        /// </summary>
        ListResponse<ItemGroupPerguntaChange> CreateItemGroupChangesByPergunta(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemGroupChangeByComboItem(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemOptionGroupChangeByWizardOption(MensagemInfo mensagem);
        SingleResponse<ChangeItem> CreateItemOptionGroupChangeByComboOption(MensagemInfo mensagem);
    }
}

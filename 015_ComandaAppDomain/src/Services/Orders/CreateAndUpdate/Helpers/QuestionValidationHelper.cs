/*
 * Checks an order item's answers against the wizard questions configured for its product detail,
 * and throws a bad-request ConsumerException at the first rule broken. ValidateItemQuestionsAsync
 * loads the wizard entries once through the repository. It first rejects complements or child
 * items that point at no question of this product. It then parses FreeObservation into answers and
 * sends each distinct question to one of three validators chosen by DetermineQuestionType. The
 * validators are static, share no state and only read the DTO and the loaded questions; a maximum
 * of zero means no limit.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;

/// <summary>
/// Helper responsável por validar perguntas de itens do pedido
/// </summary>
public class QuestionValidationHelper
{
    /// <summary>
    /// Used only for the wizard lookup in ValidateItemQuestionsAsync, since every validator below
    /// is static.
    /// </summary>
    private readonly IReadOnlyProductRepository _productRepository;

    public QuestionValidationHelper(IReadOnlyProductRepository productRepository)
    {
        _productRepository = productRepository;
    }

    /// <summary>
    /// Valida todas as perguntas de um item usando o mapeamento direto Wizard_Question → Wizard_Option
    /// </summary>
    public async Task ValidateItemQuestionsAsync(CreateOrUpdateOrderItemDto itemDto)
    {
        // Buscar wizards diretamente pelo ProductDetailId que tem perguntas
        var wizard = await _productRepository.GetWizardEntriesForProductDetailAsync(itemDto.ProductDetailId);

        // Se não há wizards, mas há dados, lançar erro
        if (wizard.Count == 0)
        {
            // With no wizard entries, any complement tied to a question, or any child item at all,
            // is rejected, while complements without a QuestionId and free observation text pass.
            ValidateNoQuestionsConfigured(itemDto);
            return;
        }

        // Obter perguntas do mapeamento Wizard_Question → Wizard_Option
        var productDetailQuestions = wizard
            .Select(w => w.WizardQuestion)
            .Where(q => q != null)
            .DistinctBy(q => q.Id)
            .ToList();

        // Complementos do wizard e itens filhos devem pertencer a uma pergunta deste produto
        if (itemDto.Complements.Any(c => c.QuestionId.HasValue && !productDetailQuestions.Any(q => q.Id == c.QuestionId)))
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_NO_COMPLEMENT_QUESTIONS, itemDto.ProductName));

        // Like the complement check above, which skips complements without a QuestionId, every
        // child item must carry the Id of one of this product's questions, or the product-question
        // error is thrown before any per-question rule runs.
        if (itemDto.ChildItems.Any(c => !productDetailQuestions.Any(q => q.Id == c.QuestionId)))
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_NO_PRODUCT_QUESTIONS, itemDto.ProductName));

        // Parsear respostas de observação do campo FreeObservation
        var allObservationAnswers = ParseObservationAnswers(itemDto.FreeObservation);

        // Validar cada pergunta dentro do seu contexto específico
        foreach (var question in productDetailQuestions)
        {
            // Questions are checked in the order their wizard entries came back, and the first
            // failure throws, so a call reports a single error.
            switch (DetermineQuestionType(question, itemDto))
            {
                // All observation questions share the same parsed answers, and each counts only
                // the answers that match its own options.
                case "Observações":
                    ValidateObservationQuestion(itemDto, question, allObservationAnswers);
                    break;
                // Complement and product validators read only the DTO entries whose QuestionId
                // equals this question's Id.
                case "Complementos":
                    ValidateComplementQuestion(itemDto, question);
                    break;
                case "Produtos":
                    ValidateProductQuestion(itemDto, question);
                    break;
            }
        }
    }

    /// <summary>
    /// Parseia respostas de observação separadas por vírgula do campo FreeObservation
    /// </summary>
    private static List<string> ParseObservationAnswers(string? freeObservation)
    {
        // Null, empty or blank text yields an empty list, so any observation question with a
        // positive minimum fails.
        if (string.IsNullOrWhiteSpace(freeObservation))
            return new List<string>();

        // Example: ' sem cebola, Extra queijo ,, ' becomes ['sem cebola', 'Extra queijo'];
        // duplicates are kept, so the same answer typed twice counts twice.
        var answers = freeObservation
            .Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(a => a.Trim())
            .Where(a => !string.IsNullOrWhiteSpace(a))
            .ToList();

        return answers;
    }

    /// <summary>
    /// Valida quando não há perguntas configuradas mas há dados sendo enviados
    /// </summary>
    private static void ValidateNoQuestionsConfigured(CreateOrUpdateOrderItemDto itemDto)
    {
        // Only complements that carry a QuestionId count here, the same rule used when questions
        // exist.
        var hasComplements = itemDto.Complements.Any(c => c.QuestionId.HasValue);
        var hasChildItems = itemDto.ChildItems.Count != 0;

        // The complement error is checked first, so a DTO with both kinds reports only the
        // complement one.
        if (hasComplements)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_NO_COMPLEMENT_QUESTIONS, itemDto.ProductName));

        if (hasChildItems)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_NO_PRODUCT_QUESTIONS, itemDto.ProductName));
    }

    /// <summary>
    /// Valida pergunta de observação
    /// </summary>
    private static void ValidateObservationQuestion(CreateOrUpdateOrderItemDto itemDto, WizardQuestion question, List<string> allObservationAnswers)
    {
        // Validar respostas de observação
        var validOptions = question.WizardOptions
            .Where(o => !o.DeleteDate.HasValue)
            .Select(o => o.Observation?.Trim())
            .Where(o => !string.IsNullOrWhiteSpace(o))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Option texts are trimmed, blank ones and options with a DeleteDate are dropped, and
        // matching ignores case, so 'SEM CEBOLA' answers an option stored as 'sem cebola ';
        // answers that match no option are ignored, not rejected.
        var questionObservationAnswers = allObservationAnswers
            .Where(answer => validOptions.Contains(answer))
            .ToList();

        var observationAnswersCount = questionObservationAnswers.Count;

        // Validar respostas mínimas (apenas se MinimumAnswersQuantity > 0)
        if (question.MinimumAnswersQuantity > 0 && observationAnswersCount == 0)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.OBSERVATION_QUESTION_REQUIRED, question.Description));

        // With a minimum of 2, no matching answer throws the required error, one answer throws the
        // minimum-answers error with 2 and 1, and two or more pass.
        if (observationAnswersCount < question.MinimumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.OBSERVATION_QUESTION_MIN_ANSWERS,
                    question.Description, question.MinimumAnswersQuantity, observationAnswersCount));

        // Validar respostas máximas (apenas se MaximumAnswersQuantity > 0)
        if (question.MaximumAnswersQuantity > 0 && observationAnswersCount > question.MaximumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.OBSERVATION_QUESTION_MAX_ANSWERS,
                    question.Description, question.MaximumAnswersQuantity, observationAnswersCount));

    }

    /// <summary>
    /// Valida pergunta de complemento
    /// </summary>
    private static void ValidateComplementQuestion(CreateOrUpdateOrderItemDto itemDto, WizardQuestion question)
    {
        // Only complements tagged with this question are counted; the earlier check already tied
        // their QuestionId to this product's questions.
        var questionComplements = itemDto.Complements
            .Where(c => c.QuestionId == question.Id)
            .ToList();

        // Answers are counted per complement entry and items are summed from quantities: entries
        // with quantities 2 and 3 give 2 answers and 5 items.
        var complementCount = questionComplements.Count;
        var totalComplementQuantity = questionComplements.Sum(c => c.Quantity);

        // Validar respostas mínimas e máximas (número de produtos diferentes)
        if (question.MinimumAnswersQuantity > 0 && complementCount == 0)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.COMPLEMENT_QUESTION_REQUIRED, question.Description));

        // A zero minimum never fails here, and a positive minimum with no entries has already
        // thrown the required error, so this step only reports partial answers.
        if (complementCount < question.MinimumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.COMPLEMENT_QUESTION_MIN_PRODUCTS,
                    question.MinimumAnswersQuantity, question.Description, complementCount));

        // A maximum of zero means no limit on entries, and the two item-total checks below
        // likewise skip when their bound is zero.
        if (question.MaximumAnswersQuantity > 0 && complementCount > question.MaximumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.COMPLEMENT_QUESTION_MAX_PRODUCTS,
                    question.MaximumAnswersQuantity, question.Description, complementCount));

        // Validar quantidades mínimas e máximas por complemento
        if (question.MinimumItemsQuantity > 0 && totalComplementQuantity < question.MinimumItemsQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.COMPLEMENT_QUESTION_MIN_ITEMS,
                    question.Description, question.MinimumItemsQuantity, totalComplementQuantity));

        // Example: MaximumItemsQuantity 4 with quantities 2 and 3 sums to 5 and throws.
        if (question.MaximumItemsQuantity > 0 && totalComplementQuantity > question.MaximumItemsQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.COMPLEMENT_QUESTION_MAX_ITEMS,
                    question.Description, question.MaximumItemsQuantity, totalComplementQuantity));

        // Validar quantidades individuais e múltiplas dos complementos
        foreach (var complement in questionComplements)
        {
            // Each entry must name an option of this same question; an unknown OptionId, or one
            // from another question, throws the invalid-option error.
            var option = question.WizardOptions
                .FirstOrDefault(o => o.Id == complement.OptionId)
                ?? throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_INVALID_OPTION, question.Description));

            // The option fixes which product detail and product the complement must be, so an
            // OptionId paired with a different product detail or product is rejected.
            if (option.ProductDetailId != complement.ProductDetailId)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_INVALID_PRODUCT_DETAIL_ID, complement.ProductName));

            // Compares through the option's ProductDetail navigation, so that navigation is
            // dereferenced for every entry.
            if (option.ProductDetail.ProductId != complement.ProductId)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_INVALID_PRODUCT_ID, complement.ProductName));

            // The option minimum has no zero guard, so a minimum of 0 lets a quantity of zero
            // through but rejects negatives.
            if (complement.Quantity < option.MinimumQuantity)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_MIN_QUANTITY,
                        complement.ProductName, option.MinimumQuantity, complement.Quantity));

            // A per-option maximum of zero means no upper limit for that option.
            if (option.MaximumQuantity > 0 && complement.Quantity > option.MaximumQuantity)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_MAX_QUANTITY,
                        complement.ProductName, option.MaximumQuantity, complement.Quantity));

            // Example: MultipleOf 3 accepts 3 or 6 but rejects 4, since 4 % 3 is 1; zero skips the
            // check and so avoids a modulo by zero.
            if (option.MultipleOf > 0 && complement.Quantity % option.MultipleOf != 0)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.COMPLEMENT_MULTIPLE_OF_QUANTITY,
                        complement.ProductName, option.MultipleOf));
        }
    }

    /// <summary>
    /// Valida pergunta de produto
    /// </summary>
    private static void ValidateProductQuestion(CreateOrUpdateOrderItemDto itemDto, WizardQuestion question)
    {
        // Filtrar apenas os ChildItems que pertencem a esta pergunta específica
        var questionChildItems = itemDto.ChildItems
            .Where(c => c.QuestionId == question.Id)
            .ToList();

        // Mirrors the complement validation over ChildItems with the PRODUCT_* messages; two child
        // items with quantities 1 and 1 give 2 answers and 2 items.
        var childItemCount = questionChildItems.Count;
        var totalChildItemQuantity = questionChildItems.Sum(c => c.Quantity);

        // Validar respostas mínimas e máximas (número de produtos diferentes)
        if (question.MinimumAnswersQuantity > 0 && childItemCount == 0)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_QUESTION_REQUIRED, question.Description));

        // With no child items the required error above has already thrown, so this step only fires
        // for partial answers.
        if (childItemCount < question.MinimumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_QUESTION_MIN_PRODUCTS,
                    question.MinimumAnswersQuantity, question.Description, childItemCount));

        // A zero maximum means any number of distinct child entries is allowed.
        if (question.MaximumAnswersQuantity > 0 && childItemCount > question.MaximumAnswersQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_QUESTION_MAX_PRODUCTS,
                    question.MaximumAnswersQuantity, question.Description, childItemCount));

        // Validar quantidades mínimas e máximas por produto
        if (question.MinimumItemsQuantity > 0 && totalChildItemQuantity < question.MinimumItemsQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_QUESTION_MIN_ITEMS,
                    question.Description, question.MinimumItemsQuantity, totalChildItemQuantity));

        // Example: MaximumItemsQuantity 3 with child quantities 2 and 2 sums to 4 and throws.
        if (question.MaximumItemsQuantity > 0 && totalChildItemQuantity > question.MaximumItemsQuantity)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.PRODUCT_QUESTION_MAX_ITEMS,
                    question.Description, question.MaximumItemsQuantity, totalChildItemQuantity));

        // Validar quantidades individuais e múltiplas dos produtos
        foreach (var childItem in questionChildItems)
        {
            // The child item's OptionId must belong to this question's options, otherwise the
            // invalid-option error names the question.
            var option = question.WizardOptions
                .FirstOrDefault(o => o.Id == childItem.OptionId)
                ?? throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_INVALID_OPTION, question.Description));

            // The chosen option pins the product detail and product, so a mismatch on either is
            // rejected by name.
            if (option.ProductDetailId != childItem.ProductDetailId)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_INVALID_PRODUCT_DETAIL_ID, childItem.ProductName));

            if (option.ProductDetail.ProductId != childItem.ProductId)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_INVALID_PRODUCT_ID, childItem.ProductName));

            // No zero guard here: a minimum of 0 accepts a quantity of zero but rejects negatives.
            if (childItem.Quantity < option.MinimumQuantity)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_MIN_QUANTITY,
                        childItem.ProductName, option.MinimumQuantity, childItem.Quantity));

            if (option.MaximumQuantity > 0 && childItem.Quantity > option.MaximumQuantity)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_MAX_QUANTITY,
                        childItem.ProductName, option.MaximumQuantity, childItem.Quantity));

            // Example: MultipleOf 2 accepts 4 but rejects 3; zero disables the check.
            if (option.MultipleOf > 0 && childItem.Quantity % option.MultipleOf != 0)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_MULTIPLE_OF_QUANTITY,
                        childItem.ProductName, option.MultipleOf));
        }
    }

    /// <summary>
    /// Determina o tipo de uma pergunta baseado nos seus componentes
    /// </summary>
    private static string DetermineQuestionType(WizardQuestion question, CreateOrUpdateOrderItemDto itemDto)
    {
        // Se não tem opções, é uma pergunta de observação
        if (question.WizardOptions == null || question.WizardOptions.Count == 0)
        {
            // A question with an empty option list goes to observation validation, where no answer
            // can match, so a positive minimum fails there.
            return "Observações";
        }

        // Verificar se é uma pergunta de observação (opções com ProductDetailId = 0 ou null)
        var firstOption = question.WizardOptions.FirstOrDefault();
        if (firstOption == null)
        {
            return "Observações";
        }

        // Only the first option decides: a null or zero ProductDetailId on it makes the whole
        // question an observation question, whatever the other options hold.
        var isObservationQuestion = !firstOption.ProductDetailId.HasValue || firstOption.ProductDetailId.Value == 0;

        if (isObservationQuestion)
        {
            return "Observações";
        }

        // Se há complementos que pertencem a esta pergunta
        var hasComplementsForThisQuestion = itemDto.Complements.Any(x => x.QuestionId == question.Id);
        // Complements are tested before child items, so a question referenced by both lists is
        // validated only as a complement question.
        if (hasComplementsForThisQuestion)
            return "Complementos";

        // Se há child items que pertencem a esta pergunta
        var hasChildItemsForThisQuestion = itemDto.ChildItems.Any(x => x.QuestionId == question.Id);
        // When nothing in the DTO names a product-linked question, the question falls back to
        // observation validation, where FreeObservation is matched against its options'
        // Observation texts, so a positive minimum fails when none match.
        if (hasChildItemsForThisQuestion)
            return "Produtos";

        // Se não tem complementos nem child items, trata como observação
        return "Observações";
    }
}

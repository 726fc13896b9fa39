/*
 * Turns catalog entities into response objects. It checks whether a product detail is active or
 * sold on a platform, builds a product detail response whose name and price reflect a promotion,
 * and converts wizard questions and their options into ordered question responses with prices,
 * availability, text and a Portuguese hint. ProcessWizardQuestions first creates one response per
 * question and then fills that question's options through DetermineQuestionType,
 * IsOptionAvailable, GetOptionText and GenerateHint. The name helpers read the customized-product
 * description through the detail's size, and the sale price comes from
 * PromotionExtensions.CalculatePromotionalPrice.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Contracts.Responses.Catalog.Wizards;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Common.Extensions;

public static class ProductExtensions
{
    /// <summary>
    /// A detail counts as active only while it has neither a deletion date nor a paused date.
    /// </summary>
    public static bool IsActive(this ProductDetail detail)
    {
        return detail.DeleteDate is null && detail.PausedDate is null;
    }

    /// <summary>
    /// Any matches every detail; each other platform matches only when that platform's flag on the
    /// detail equals exactly 1.
    /// </summary>
    public static bool IsAvailableFor(this ProductDetail detail, SalesPlatform platform)
    {
        switch (platform)
        {
            case SalesPlatform.Any:
                return true;
            case SalesPlatform.DesktopPdv when detail.Desktop == 1:
                return true;
            case SalesPlatform.MobileCommand when detail.MobileCommand == 1:
                return true;
            case SalesPlatform.DigitalMenu when detail.DigitalMenu == 1:
                return true;
            case SalesPlatform.Online when detail.OnlineMenu == 1:
                return true;
            case SalesPlatform.Totem when detail.Totem == 1:
                return true;
        }

        // Reached when a guarded case's flag is not 1 or when the platform value has no case.
        return false;
    }

    public static ProductDetailsResponse CreateBaseProductResponse(
        this Product product,
        ProductDetail productDetail,
        PromotionAggregate? promotion)
    {
        // The name gets prefixed with the customized-product description of the given detail's
        // size.
        string fullProductName = product.Name;
        string? customizedProduct = productDetail.GetSafeCustomizedProductName();
        // With a customized description "Combo" and the name "Burger" this gives "Combo Burger"; a
        // null description leaves the name unchanged.
        fullProductName = customizedProduct != null ? customizedProduct + " " + product.Name : product.Name;

        // Only an active promotion of type "Desconto" or "Valor" adds the " (promo)" suffix; these
        // are the same two types that change the price below.
        if (promotion is not null && promotion.IsPromo)
            if (promotion.PromoType == "Desconto" || promotion.PromoType == "Valor")
                fullProductName += " (promo)";

        var response = new ProductDetailsResponse
        {
            ProductId = product.Id,
            ProductDetailId = productDetail.Id,
            Name = fullProductName,
            Description = product.Description ?? ""
        };

        // With a sale price of 50, a "Desconto" of 10 gives 45 and a "Valor" of 30 gives 30; a
        // null or inactive promotion keeps 50.
        response.SalePrice = PromotionExtensions.CalculatePromotionalPrice(productDetail.SalePrice, promotion);
        response.Promotion = promotion?.IsPromo ?? false;
        // The type is copied whenever it is non-blank, even if IsPromo is false; blank or missing
        // types become null.
        response.PromotionType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType;

        return response;
    }

    /// <summary>
    /// Returns only questions that have at least one non-deleted option, sorted by the question's
    /// SortIndex. Each option's ProductId comes from a lookup that maps every detail of each
    /// product in productDetailsMap to that product's id; when several products share a detail id,
    /// the first one wins, and an unknown detail id gives 0.
    /// </summary>
    public static List<QuestionResponse> ProcessWizardQuestions(
        this List<Wizard> wizardEntries,
        List<WizardOption> allOptions,
        Dictionary<int, ProductDetail> productDetailsMap)
    {
        // Keyed by question id, so several wizard entries that point to the same question yield a
        // single response.
        var questionsDict = new Dictionary<int, QuestionResponse>();
        // Receives a question only once its options are filled, so a question with no options
        // never reaches it.
        var wizards = new List<QuestionResponse>();

        // Passo 1: Criar perguntas base (SEM options ainda)
        foreach (var wizardEntry in wizardEntries.Where(w => w.WizardQuestion != null))
        {
            var wizardQuestion = wizardEntry.WizardQuestion;
            // Later entries for an already seen question are ignored, so SortIndex comes from the
            // first entry in list order, and a missing Order becomes 0.
            if (!questionsDict.ContainsKey(wizardQuestion.Id))
            {
                questionsDict[wizardQuestion.Id] = new QuestionResponse
                {
                    Id = wizardQuestion.Id,
                    Title = wizardQuestion.Description,
                    MinAnswerCount = wizardQuestion.MinimumAnswersQuantity,
                    MaxAnswerCount = wizardQuestion.MaximumAnswersQuantity,
                    MinItemsCount = wizardQuestion.MinimumItemsQuantity,
                    MaxItemsCount = wizardQuestion.MaximumItemsQuantity,
                    IsRequired = wizardQuestion.MinimumAnswersQuantity > 0 ||
                                 wizardQuestion.MinimumItemsQuantity > 0,
                    SortIndex = wizardEntry.Order.GetValueOrDefault(),
                    Options = new List<OptionResponse>() // Será preenchida no próximo passo
                };
            }
        }

        // Passo 2: Mapear ProductDetailId para ProductId
        var productDetailIdToProductId = productDetailsMap
            .SelectMany(p => p.Value.Product.ProductDetails
                .Select(d => new { Id = d.Id, ProductId = p.Value.ProductId }))
            .GroupBy(x => x.Id)
            .ToDictionary(g => g.Key, g => g.First().ProductId);

        // Passo 3: Processar cada questão e suas opções
        foreach (var questionId in questionsDict.Keys.ToList())
        {
            var question = questionsDict[questionId];
            // Options are ordered by id, so the option SortIndex values 1, 2, 3… follow option
            // ids.
            var questionOptions = allOptions
                .Where(o => o.WizardQuestionId == questionId && o.DeleteDate == null)
                .OrderBy(o => o.Id)
                .ToList();

            // A question with no live options is left out of the result, and its Type and Hint are
            // never set.
            if (questionOptions.Count == 0) continue;

            var firstOption = questionOptions.First();
            // The type is decided from the lowest-id option only and then governs the text and
            // hint of every option of the question.
            question.Type = DetermineQuestionType(firstOption, productDetailsMap);

            int orderCounter = 1;

            // Processar TODAS as opções desta questão
            foreach (var currentOption in questionOptions)
            {
                // Buscar ProductId correspondente
                var productId =
                    productDetailIdToProductId.TryGetValue(currentOption.ProductDetailId ?? 0, out var pid)
                        ? pid
                        : 0;

                // Calcular AdditionalPrice com base em SalePrice e PromoPrice
                decimal additionalPrice = 0;
                ProductDetail? productDetail = null;
                // An option gets the detail's sale price only when it has no positive PromoPrice:
                // with a sale price of 8, a PromoPrice of 0 gives 8 and a PromoPrice of 5 gives 0.
                // A detail id that is missing or absent from the map gives 0 and leaves
                // productDetail null.
                if (currentOption.ProductDetailId.HasValue &&
                    productDetailsMap.TryGetValue(currentOption.ProductDetailId.Value, out productDetail))
                    additionalPrice = currentOption.PromoPrice > 0 ? 0 : productDetail.SalePrice;

                var optionResponse = new OptionResponse
                {
                    Id = currentOption.Id,
                    MinCount = currentOption.MinimumQuantity,
                    MaxCount = currentOption.MaximumQuantity,
                    MultipleOf = currentOption.MultipleOf,
                    PromoPrice = currentOption.PromoPrice,
                    AdditionalPrice = additionalPrice,
                    ProductDetailId = currentOption.ProductDetailId,
                    ProductId = productId,
                    ProductTypeId = productDetail?.Product?.ProductTypeId,
                    IsAvailable = IsOptionAvailable(currentOption, productDetail),
                    Text = GetOptionText(currentOption, question.Type, productDetailsMap),
                    SortIndex = orderCounter++
                };

                question.Options.Add(optionResponse);
            }

            // Runs after Type is set above, because the item-count part of the hint depends on it.
            question.Hint = GenerateHint(question);
            wizards.Add(question);
        }

        // Questions are ordered by the Order of their first wizard entry.
        return wizards.OrderBy(q => q.SortIndex).ToList();
    }

    /// <summary>
    /// No detail id, or a detail id of 0, means "Notes"; a mapped detail whose product is of type
    /// Product or ProductBySize means "Products"; every other case, including a detail id missing
    /// from the map, means "Complements".
    /// </summary>
    private static string DetermineQuestionType(WizardOption firstOption, Dictionary<int, ProductDetail> productDetailsMap)
    {
        if (!firstOption.ProductDetailId.HasValue || firstOption.ProductDetailId.Value == 0)
            return "Notes";

        if (productDetailsMap.TryGetValue(firstOption.ProductDetailId.Value, out var productDetail))
            return productDetail.Product.ProductTypeId == (int)ProductTypes.Product || productDetail.Product.ProductTypeId == (int)ProductTypes.ProductBySize
                ? "Products"
                : "Complements";

        return "Complements";
    }

    /// <summary>
    /// Options without a product detail are always available; otherwise the detail must be found,
    /// not deleted, not paused and not on a product whose Discontinued flag is 'S'. A null Product
    /// passes that last check.
    /// </summary>
    private static bool IsOptionAvailable(WizardOption option, ProductDetail? productDetail)
    {
        if (!option.ProductDetailId.HasValue || option.ProductDetailId.Value == 0)
            return true;

        return productDetail != null
               && productDetail.DeleteDate is null
               && productDetail.PausedDate is null
               && productDetail.Product?.Discontinued != 'S';
    }

    /// <summary>
    /// In a "Notes" question the option always shows its Observation, even if it has a detail id.
    /// Otherwise it shows the mapped product's name, then falls back to Description, then
    /// Observation, then an empty string.
    /// </summary>
    private static string GetOptionText(WizardOption option, string questionType,
        Dictionary<int, ProductDetail> productDetailsMap)
    {
        if (questionType == "Notes") return option.Observation ?? string.Empty;

        if (option.ProductDetailId.HasValue && productDetailsMap.TryGetValue(option.ProductDetailId.Value, out var pd))
            return pd.Product.Name;

        return option.Description ?? option.Observation ?? string.Empty;
    }

    /// <summary>
    /// Example: a required Complements question with min 1 and max 3 answers, min items 2 and max
    /// items 0 gives "Escolha no mínimo 1 opção (Obrigatório) e no máximo 3 opções. Qtde. de itens
    /// exigido: 2".
    /// </summary>
    private static string GenerateHint(QuestionResponse question)
    {
        var requiredText = question.IsRequired ? "(Obrigatório)" : "(Opcional)";

        var optionWord = question.MinAnswerCount == 1 ? "opção" : "opções";
        var maxOptionWord = question.MaxAnswerCount == 1 ? "opção" : "opções";

        string hint;

        // Se MinAnswerCount = 0, usa apenas o texto "(Obrigatório)" ou "(Opcional)"
        if (question.MinAnswerCount == 0)
            hint = requiredText;
        // Se min = max, mostra apenas "Escolha X opção(s)"
        else if (question.MinAnswerCount == question.MaxAnswerCount)
            hint = $"Escolha {question.MinAnswerCount} {optionWord} {requiredText}";
        // Se min != max, mostra "no mínimo X e no máximo Y"
        else
            hint = $"Escolha no mínimo {question.MinAnswerCount} {optionWord} {requiredText}";

        // The maximum is appended only when it is positive and differs from the minimum. With min
        // 0 and max 2 on an optional question, the hint becomes "(Opcional) Escolha no máximo 2
        // opções".
        if (question.MaxAnswerCount > 0 && question.MinAnswerCount != question.MaxAnswerCount)
        {
            if (question.MinAnswerCount > 0)
                hint += $" e no máximo {question.MaxAnswerCount} {maxOptionWord}";
            else
                hint += $" Escolha no máximo {question.MaxAnswerCount} {maxOptionWord}";
        }

        if (question.Type is "Complements" or "Products")
            if (question.MinItemsCount > 0 || question.MaxItemsCount > 0)
            {
                hint += ". Qtde. de itens exigido: ";
                // Equal bounds or a max of 0 print a single number; otherwise a range is printed,
                // e.g. "entre 1 e 3".
                if (question.MinItemsCount == question.MaxItemsCount || question.MaxItemsCount == 0)
                    hint += question.MinItemsCount;
                else
                    hint += $"entre {question.MinItemsCount} e {question.MaxItemsCount}";
            }

        return hint;
    }

    /// <summary>
    /// Returns null as soon as the detail, its size or its customized product is missing.
    /// </summary>
    public static string? GetSafeCustomizedProductName(this ProductDetail? productDetail)
    {
        return productDetail?.ProductSize?.CustomizedProduct?.Description;
    }

    /// <summary>
    /// Returns the first description found across the details, or null for a null sequence or when
    /// none has one.
    /// </summary>
    public static string? GetFirstCustomizedProductName(this IEnumerable<ProductDetail> productDetails)
    {
        if (productDetails == null) return null;

        var customizedProduct = productDetails.FirstOrDefault(pd => pd.GetSafeCustomizedProductName() != null);

        return customizedProduct?.GetSafeCustomizedProductName();
    }

    /// <summary>
    /// Joins the customized description, the product name and the size acronym with spaces, leaving
    /// out any part that is missing; for example, no description, the name "Cola" and the acronym
    /// "L" give "Cola L". Product must not be null.
    /// </summary>
    public static string GetFullProductName(this ProductDetail productDetail)
    {
        var nameParts = new List<string>();

        if (productDetail.ProductSize?.CustomizedProduct?.Description != null)
            nameParts.Add(productDetail.ProductSize.CustomizedProduct.Description);

        nameParts.Add(productDetail.Product.Name);

        if (productDetail.ProductSize?.Acronym != null)
            nameParts.Add(productDetail.ProductSize.Acronym);

        return string.Join(" ", nameParts);
    }
}

/*
 * Helpers for product rules, product response objects, stock totals, promotional prices and the
 * option-question lists shown when a product is customized. IsActive and IsAvailableFor together
 * decide which details CalculateStockQuantity counts. Two promotion paths exist.
 * CreateBaseProductResponse prices through PromotionExtensions.CalculatePromotionalPrice, which
 * matches promotion types case-sensitively and does no rounding. CalculateFinalPrices uses the
 * private CalculatePromotionalPrice here, which ignores case, truncates the price and never lets
 * it fall below 0.01. ProcessWizardQuestions builds question objects first, then fills in their
 * options, type and hint through the private helpers. The only shared state is the read-only
 * ValidProductTypes set.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class ProductExtensions
    {
        /// <summary>
        /// Read-only set of the type ids that IsValidProductType accepts; any other id, including
        /// zero or a negative id, is rejected.
        /// </summary>
        private static readonly HashSet<int> ValidProductTypes = new() { 1, 4, 5 };

        /// <summary>
        /// A detail counts as active only when neither date is set; either date being present makes
        /// it inactive, whatever its value.
        /// </summary>
        public static bool IsActive(this ProductDetail detail)
        {
            return !detail.DeleteDate.HasValue && !detail.PausedDate.HasValue;
        }

        /// <summary>
        /// Any matches every detail. Each other platform needs its flag to equal exactly 1, and an
        /// unlisted enum value gives false.
        /// </summary>
        public static bool IsAvailableFor(this ProductDetail detail, SalesPlatform platform)
        {
            return platform switch
            {
                SalesPlatform.Any => true,
                SalesPlatform.DesktopPdv => detail.Desktop == 1,
                SalesPlatform.MobileCommand => detail.MobileCommand == 1,
                SalesPlatform.DigitalMenu => detail.DigitalMenu == 1,
                SalesPlatform.Online => detail.OnlineMenu == 1,
                SalesPlatform.Totem => detail.Totem == 1,
                _ => false
            };
        }

        /// <summary>
        /// Sums CurrentStock over the details that are active and available on the platform, with
        /// null stock counted as 0. Each value is cast to int before it is added, and an empty or
        /// fully filtered list gives 0.
        /// </summary>
        public static int CalculateStockQuantity(IEnumerable<ProductDetail> details, SalesPlatform platform)
        {
            return details
                .Where(detail => detail.IsActive() && detail.IsAvailableFor(platform))
                .Sum(pd => pd.CurrentStock.HasValue ? (int)pd.CurrentStock.Value : 0);
        }

        public static bool IsValidProductType(this int productTypeId)
        {
            return ValidProductTypes.Contains(productTypeId);
        }

        /// <summary>
        /// Checks the id first, so a call where both values are non-positive reports only the id
        /// error.
        /// </summary>
        public static void ValidateInputs(int productDetailId, int quantity)
        {
            if (productDetailId <= 0)
                throw ConsumerException.BadRequest(ResourceErrorMessages.PRODUCT_DETAIL_ID_REQUIRED);

            if (quantity <= 0)
                throw ConsumerException.BadRequest(ResourceErrorMessages.QUANTITY_BETWEEN_0_1_AND_99);
        }

        /// <summary>
        /// The price and the " (promo)" suffix change only for an active promotion whose type is
        /// exactly "Desconto" or "Valor". For example, SalePrice 20 with "Desconto" 10 gives 18 and
        /// the suffix, while "Valor" 12 gives 12.
        /// </summary>
        public static ProductDetailResponseDto CreateBaseProductResponse(this Product product, ProductDetail productDetail, PromotionValue? promotion)
        {
            // The given detail's size names its customized product as the prefix, e.g. "Pizza" +
            // "Calabresa" gives "Pizza Calabresa".
            var customizedName = productDetail.GetSafeCustomizedProductName();
            var fullName = customizedName != null
                ? $"{customizedName} {product.Name}"
                : product.Name;

            // The comparison is case-sensitive, matching the arms that
            // PromotionExtensions.CalculatePromotionalPrice applies. An active promotion with any
            // other type keeps the plain name and price, but the Promotion flag below is still
            // true.
            if (promotion != null && promotion.IsPromo && (promotion.PromoType == "Desconto" || promotion.PromoType == "Valor"))
            {
                fullName += " (promo)";
            }

            // A null description becomes an empty string, and a blank promotion type is sent as
            // null rather than as whitespace.
            return new ProductDetailResponseDto
            {
                ProductId = product.Id,
                ProductDetailId = productDetail.Id,
                Name = fullName,
                Description = product.Description ?? "",
                SalePrice = PromotionExtensions.CalculatePromotionalPrice(productDetail.SalePrice, promotion),
                Promotion = promotion?.IsPromo == true,
                PromotionType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType
            };
        }

        /// <summary>
        /// Works in two passes. The first creates one question per distinct WizardQuestion id. The
        /// second attaches the live options of each question, sets its type and hint, and collects
        /// it. Questions that have no live option are left out of the result. The result is sorted
        /// by the wizard's Order, with a null Order counted as 0.
        /// </summary>
        public static List<QuestionResponseDto> ProcessWizardQuestions(
            this List<Wizard> wizardEntries,
            List<WizardOption> allOptions,
            Dictionary<int, ProductDetail> productDetailsMap)
        {
            var questionsDict = new Dictionary<int, QuestionResponseDto>();
            var result = new List<QuestionResponseDto>();

            foreach (var wizard in wizardEntries.Where(w => w.WizardQuestion != null))
            {
                var wizardQuestion = wizard.WizardQuestion!;
                // When several wizard rows share a question, the first row wins, so its Order
                // becomes the SortIndex and the later rows are ignored.
                if (questionsDict.ContainsKey(wizardQuestion.Id)) continue;

                // A question is required when at least one answer or at least one item is
                // demanded.
                questionsDict[wizardQuestion.Id] = new QuestionResponseDto
                {
                    Id = wizardQuestion.Id,
                    Title = wizardQuestion.Description,
                    MinAnswerCount = wizardQuestion.MinimumAnswersQuantity,
                    MaxAnswerCount = wizardQuestion.MaximumAnswersQuantity,
                    MinItemsCount = wizardQuestion.MinimumItemsQuantity,
                    MaxItemsCount = wizardQuestion.MaximumItemsQuantity,
                    IsRequired = wizardQuestion.MinimumAnswersQuantity > 0 || wizardQuestion.MinimumItemsQuantity > 0,
                    SortIndex = wizard.Order ?? 0,
                    Options = new List<OptionResponseDto>()
                };
            }

            // Maps every sibling detail of each detail in the map to its product id; Distinct keeps
            // one entry when several details of the same product are in the map.
            var productDetailIdToProductId = productDetailsMap
                .SelectMany(p => p.Value.Product.ProductDetails.Select(d => new { Id = d.Id, ProductId = p.Value.ProductId }))
                .Distinct()
                .ToDictionary(x => x.Id, x => x.ProductId);

            // Loops over a copy of the keys, so the entries can be changed in place while the loop
            // runs.
            foreach (var questionId in questionsDict.Keys.ToList())
            {
                var questionResponse = questionsDict[questionId];

                // Options with a DeleteDate are excluded. Ordering by Id sets both the option
                // order and which option decides the question type.
                var questionOptions = allOptions
                    .Where(o => o.WizardQuestionId == questionId && o.DeleteDate == null)
                    .OrderBy(o => o.Id)
                    .ToList();

                // Skipping here means the question is never added to the result, even if it is
                // required.
                if (!questionOptions.Any()) continue;

                var firstOption = questionOptions.First();
                // Only the lowest-id option decides the type, and every option of the question
                // then shares it.
                questionResponse.Type = DetermineQuestionType(firstOption, productDetailsMap);

                int currentSortIndex = 1;
                foreach (var option in questionOptions)
                {
                    // A null ProductDetailId is looked up as 0. On a miss, actualProductId keeps
                    // its default value.
                    productDetailIdToProductId.TryGetValue(option.ProductDetailId ?? 0, out var actualProductId);

                    decimal additionalPrice = 0;
                    // AdditionalPrice is the detail's sale price unless the option has a positive
                    // PromoPrice, in which case it is 0. An option whose detail is not in the map
                    // also gets 0. For example, PromoPrice 5 gives AdditionalPrice 0, while a null
                    // PromoPrice with a detail priced 3.5 gives 3.5.
                    if (option.ProductDetailId.HasValue &&
                        productDetailsMap.TryGetValue(option.ProductDetailId.Value, out var pd))
                    {
                        additionalPrice = option.PromoPrice > 0 ? 0 : pd.SalePrice;
                    }

                    // SortIndex starts again at 1 for each question.
                    questionResponse.Options.Add(new OptionResponseDto
                    {
                        Id = option.Id,
                        MinCount = option.MinimumQuantity,
                        MaxCount = option.MaximumQuantity,
                        MultipleOf = option.MultipleOf,
                        PromoPrice = option.PromoPrice ?? 0,
                        AdditionalPrice = additionalPrice,
                        ProductDetailId = option.ProductDetailId,
                        ProductId = actualProductId,
                        Text = GetOptionText(option, questionResponse.Type, productDetailsMap),
                        SortIndex = currentSortIndex++
                    });
                }

                // The hint is built only after Type is set, because the item-count part of the
                // hint depends on the question type.
                questionResponse.Hint = GenerateHint(questionResponse);
                result.Add(questionResponse);
            }

            return result.OrderBy(q => q.SortIndex).ToList();
        }

        /// <summary>
        /// A missing or zero detail id means a free-text Notes question. A mapped detail whose
        /// product type is Product or ProductBySize means Products. Any other mapped type, or an id
        /// missing from the map, means Complements.
        /// </summary>
        private static QuestionType DetermineQuestionType(WizardOption firstOption, Dictionary<int, ProductDetail> productDetailsMap)
        {
            if (!firstOption.ProductDetailId.HasValue || firstOption.ProductDetailId.Value == 0)
                return QuestionType.Notes;

            if (productDetailsMap.TryGetValue(firstOption.ProductDetailId.Value, out var firstProductDetail))
            {
                var productTypeId = firstProductDetail.Product.ProductTypeId;
                return (productTypeId == (int)ProductTypes.Product || productTypeId == (int)ProductTypes.ProductBySize)
                    ? QuestionType.Products
                    : QuestionType.Complements;
            }

            return QuestionType.Complements;
        }

        /// <summary>
        /// Notes options show their Observation. Options with a mapped detail show the product name
        /// without the size prefix. Otherwise the text falls back to Description, then Observation,
        /// then an empty string.
        /// </summary>
        private static string GetOptionText(WizardOption option, QuestionType questionType, Dictionary<int, ProductDetail> productDetailsMap)
        {
            if (questionType == QuestionType.Notes)
                return option.Observation ?? string.Empty;

            if (option.ProductDetailId.HasValue && productDetailsMap.TryGetValue(option.ProductDetailId.Value, out var productDetail))
                return productDetail.Product.Name;

            return option.Description ?? option.Observation ?? string.Empty;
        }

        /// <summary>
        /// For example, min 0 and max 3 gives "(Opcional) Escolha no máximo 3 opções". Min 1 and
        /// max 1 gives "Escolha 1 opção (Obrigatório)". Min 1 and max 3 gives "Escolha no mínimo 1
        /// opção (Obrigatório) e no máximo 3 opções".
        /// </summary>
        private static string GenerateHint(QuestionResponseDto question)
        {
            var requiredText = question.IsRequired ? "(Obrigatório)" : "(Opcional)";

            var minOptionsText = question.MinAnswerCount == 1 ? "opção" : "opções";
            var maxOptionsText = question.MaxAnswerCount == 1 ? "opção" : "opções";

            string hint;
            if (question.MinAnswerCount == 0)
            {
                hint = requiredText;
            }
            else if (question.MinAnswerCount == question.MaxAnswerCount)
            {
                hint = $"Escolha {question.MinAnswerCount} {minOptionsText} {requiredText}";
            }
            else
            {
                hint = $"Escolha no mínimo {question.MinAnswerCount} {minOptionsText} {requiredText}";
            }

            // The maximum is added only when it is positive and differs from the minimum. A zero
            // maximum is treated as having no upper limit.
            if (question.MaxAnswerCount > 0 && question.MinAnswerCount != question.MaxAnswerCount)
            {
                hint += question.MinAnswerCount > 0 ? $" e no máximo {question.MaxAnswerCount} {maxOptionsText}" : $" Escolha no máximo {question.MaxAnswerCount} {maxOptionsText}";
            }

            // The item count is added only for product or complement questions. It shows a single
            // number when both bounds are equal or the maximum is 0, so min 2 and max 0 gives ".
            // Qtde. de itens exigido: 2".
            if ((question.Type == QuestionType.Complements || question.Type == QuestionType.Products) &&
                (question.MinItemsCount > 0 || question.MaxItemsCount > 0))
            {
                hint += ". Qtde. de itens exigido: ";
                hint += (question.MinItemsCount == question.MaxItemsCount || question.MaxItemsCount == 0)
                    ? $"{question.MinItemsCount}"
                    : $"entre {question.MinItemsCount} e {question.MaxItemsCount}";
            }

            return hint;
        }

        /// <summary>
        /// Takes the id and sale price from the first detail in the collection, which are 0 when
        /// there are no details. Tag is read directly, so it must be loaded.
        /// </summary>
        public static ProductResponseDto MapToProductDto(Product product, SalesPlatform platform)
        {
            return new ProductResponseDto
            {
                ProductId = product.Id,
                ProductDetailId = product.ProductDetails.Select(x => x.Id).FirstOrDefault(),
                CategoryId = product.TagId,
                ProductName = product.Name,
                CategoryName = product.Tag.Description ?? "",
                SalePrice = product.ProductDetails.Select(x => x.SalePrice).FirstOrDefault(),
            };
        }

        /// <summary>
        /// The unit price is the sale price, or the promotional price when a promotion is given. It
        /// is truncated, and the total is the truncated unit price times the quantity, truncated
        /// again. For example, sale price 10 with "DESCONTO" 15 gives a unit price of 8.5 before
        /// truncation. HasPromotion is true whenever a promotion object is passed, even when it
        /// leaves the price unchanged.
        /// </summary>
        public static ProductCalculationResponseDto CalculateFinalPrices(
            ProductDetail productDetail,
            int quantity,
            PromotionProductDetail? activePromotion)
        {
            var unitPrice = productDetail.SalePrice;
            var costPrice = productDetail.CostPrice ?? 0;

            if (activePromotion != null)
            {
                unitPrice = CalculatePromotionalPrice(productDetail.SalePrice, activePromotion);
            }
            // Truncation applies on both paths, so prices without a promotion are truncated too.
            unitPrice = unitPrice.TruncateValue();

            var totalPrice = (unitPrice * quantity).TruncateValue();

            return new ProductCalculationResponseDto
            {
                ProductDetail = productDetail,
                UnitPrice = unitPrice,
                CostPrice = costPrice,
                TotalPrice = totalPrice,
                HasPromotion = activePromotion != null,
                PromotionId = activePromotion?.PromotionId,
                PromotionType = activePromotion?.Type
            };
        }

        /// <summary>
        /// A null or non-positive value, or a blank type, leaves the price unchanged. The type is
        /// upper-cased, so "Desconto" and "DESCONTO" both match, and an unknown type keeps the
        /// original price.
        /// </summary>
        private static decimal CalculatePromotionalPrice(decimal originalPrice, PromotionProductDetail promotion)
        {
            if (promotion.PromotionalValueQuantity == null || promotion.PromotionalValueQuantity <= 0)
                return originalPrice;

            if (string.IsNullOrWhiteSpace(promotion.Type))
                return originalPrice;

            return promotion.Type.ToUpper() switch
            {
                "DESCONTO" => CalculateDiscountPrice(originalPrice, promotion.PromotionalValueQuantity.Value),
                "VALOR" => ValidatePromotionalValue(promotion.PromotionalValueQuantity.Value),
                _ => originalPrice
            };
        }

        /// <summary>
        /// A percentage outside 0–100 leaves the price unchanged. For example, 20 at 25 gives 15. A
        /// 100 percent discount gives 0.01 rather than 0.
        /// </summary>
        private static decimal CalculateDiscountPrice(decimal originalPrice, decimal discountPercentage)
        {
            if (discountPercentage < 0 || discountPercentage > 100)
                return originalPrice;

            var discount = originalPrice * (discountPercentage / 100);
            var finalPrice = (originalPrice - discount).TruncateValue();

            return finalPrice <= 0 ? 0.01m : finalPrice;
        }

        /// <summary>
        /// The fixed promotional price is truncated, and any result of zero or less is raised to
        /// 0.01.
        /// </summary>
        private static decimal ValidatePromotionalValue(decimal promotionalValue)
        {
            var truncatedValue = promotionalValue.TruncateValue();
            return truncatedValue <= 0 ? 0.01m : truncatedValue;
        }

        /// <summary>
        /// Returns null when the detail, its size or the customized product is missing.
        /// </summary>
        public static string? GetSafeCustomizedProductName(this ProductDetail productDetail)
            => productDetail?.ProductSize?.CustomizedProduct?.Description;

        /// <summary>
        /// Returns the first non-null customized name in sequence order, or null for a null or
        /// empty sequence.
        /// </summary>
        public static string? GetFirstCustomizedProductName(this IEnumerable<ProductDetail> productDetails)
            => productDetails
                ?.FirstOrDefault(pd => pd.GetSafeCustomizedProductName() != null)
                ?.GetSafeCustomizedProductName();
    }
}

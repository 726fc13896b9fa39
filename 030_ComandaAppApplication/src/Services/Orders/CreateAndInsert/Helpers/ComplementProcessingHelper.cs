/*
 * Saves the complements chosen for a parent order item: each entry becomes an order item of
 * complement type, linked to the parent through parentItemId. Two near-identical paths exist. The
 * one for regular items also records a wizard option when the request carries an OptionId, while
 * the one for combo children rounds quantities to two decimals and has no option step. In both,
 * the request list and the pre-computed price list are paired by position, and each complement is
 * saved before its Id is used for promotion and wizard rows. A stock movement follows, and the sum
 * of the calculated TotalPrice values is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;

/// <summary>
/// Helper para processamento de complementos
/// Responsabilidade única: Processar complementos de itens incluindo promoções e wizard
/// </summary>
public class ComplementProcessingHelper
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ProductNameHelper _productNameHelper;
    private readonly ItemCreationHelper _itemCreationHelper;
    private readonly PromotionHelper _promotionHelper;
    private readonly StockMovementHelper _stockMovementHelper;
    private readonly WizardOptionHelper _wizardOptionHelper;
    
    public ComplementProcessingHelper(
        IUnitOfWork unitOfWork,
        ProductNameHelper productNameHelper,
        ItemCreationHelper itemCreationHelper,
        PromotionHelper promotionHelper,
        StockMovementHelper stockMovementHelper,
        WizardOptionHelper wizardOptionHelper)
    {
        _unitOfWork = unitOfWork;
        _productNameHelper = productNameHelper;
        _itemCreationHelper = itemCreationHelper;
        _promotionHelper = promotionHelper;
        _stockMovementHelper = stockMovementHelper;
        _wizardOptionHelper = wizardOptionHelper;
    }
    
    /// <summary>
    /// Processa complementos de um item pai
    /// </summary>
    public async Task<decimal> ProcessComplementsAsync(
        int parentItemId,
        int orderId,
        List<ComplementRequest> complements,
        List<ProductCalculationAggregates> calculations,
        User user,
        DateTime serverDateTime)
    {
        // The lists are paired by index, so a length mismatch is rejected before anything is
        // written; for example, two complements with one calculation throws at once.
        if (complements.Count != calculations.Count)
        {
            throw new InvalidOperationException(
                "Quantidade de complementos não corresponde aos cálculos");
        }
        
        // Empty lists pass the check, skip the loop and return 0.
        decimal totalComplementValue = 0;
        
        for (int i = 0; i < complements.Count; i++)
        {
            var complement = complements[i];
            // The calculation at position i must describe the complement at position i, since the
            // check above only compares lengths. The product id comes from
            // calculation.ProductDetail when it is positive and from the request otherwise; for
            // example, 0 in the calculation and 57 in the request gives 57.
            var calculation = calculations[i];
            
            // Obter nome do complemento
            string productName = await _productNameHelper
                .GetProductNameAsync(complement.ProductDetailId);
            
            // Determinar productId correto (do cálculo ou do request)
            int productId = calculation.ProductDetail.ProductId > 0 
                ? calculation.ProductDetail.ProductId 
                : complement.ProductId;
            
            // Criar item de complemento
            var orderItem = _itemCreationHelper.CreateOrderItem(
                orderId,
                productId,
                complement.ProductDetailId,
                productName,
                complement.Quantity,
                null, // Complementos não têm observação
                user,
                calculation,
                0, // Complementos não têm sub-complementos
                0, // Sub-valor não aplicável
                2, // Tipo 2 = Complementos
                serverDateTime,
                parentItemId
            );
            
            // Saved right away because savedComplement.Id is needed for the wizard option and
            // promotion rows that follow.
            var savedComplement = await _unitOfWork.AddWithoutCommitAsync(orderItem);
            await _unitOfWork.SaveChangesAsync();
            
            // Processar wizard option se houver OptionId
            if (complement.OptionId > 0)
            {
                // Only done when OptionId is positive; zero or a negative value stores no wizard
                // option.
                await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(
                    savedComplement.Id,
                    complement.OptionId
                );
            }
            
            // Aplicar promoção se houver
            if (calculation.HasPromotion && calculation.PromotionId.HasValue)
            {
                // A promotion is linked only when the calculation both flags one and carries its
                // id; HasPromotion with a null PromotionId links nothing.
                await _promotionHelper.AddPromotionToItemAsync(
                    savedComplement.Id,
                    calculation.PromotionId.Value
                );
            }
            
            // Processar movimentação de estoque do complemento
            await _stockMovementHelper.ProcessStockMovementAsync(
                savedComplement,
                user.Id,
                serverDateTime
            );
            
            // The returned sum is built from the calculated TotalPrice values, not from anything
            // read back from the saved items.
            totalComplementValue += calculation.TotalPrice;
        }
        
        return totalComplementValue;
    }
    
    /// <summary>
    /// Processa complementos de um item filho de combo
    /// </summary>
    public async Task<decimal> ProcessComplementsCommonAsync(
        int parentItemId,
        int orderId,
        List<ComplementCommonRequest> complements,
        List<ProductCalculationAggregates> calculations,
        User user,
        DateTime serverDateTime)
    {
        // This is the same positional check as in the method above, rejecting unequal lists before
        // any insert.
        if (complements.Count != calculations.Count)
        {
            throw new InvalidOperationException(
                "Quantidade de complementos não corresponde aos cálculos");
        }
        
        decimal totalComplementValue = 0;
        
        for (int i = 0; i < complements.Count; i++)
        {
            var complement = complements[i];
            // Entries here are ComplementCommonRequest, and this path has no OptionId step, so no
            // wizard option is ever stored for them.
            var calculation = calculations[i];
            
            // Obter nome do complemento
            string productName = await _productNameHelper
                .GetProductNameAsync(complement.ProductDetailId);
            
            // Determinar productId correto (do cálculo ou do request)
            int productId = calculation.ProductDetail.ProductId > 0 
                ? calculation.ProductDetail.ProductId 
                : complement.ProductId;
            
            // Criar item de complemento
            var orderItem = _itemCreationHelper.CreateOrderItem(
                orderId,
                productId,
                complement.ProductDetailId,
                productName,
                Math.Round(complement.Quantity, 2),
                null, // Complementos não têm observação
                user,
                calculation,
                0, // Complementos não têm sub-complementos
                0, // Sub-valor não aplicável
                2, // Tipo 2 = Complementos
                serverDateTime,
                parentItemId
            );
            
            // The quantity was passed rounded to two decimals with Math.Round's default to-even
            // rounding (for example 0.333 becomes 0.33), while the price data comes unchanged from
            // calculation.
            var savedComplement = await _unitOfWork.AddWithoutCommitAsync(orderItem);
            await _unitOfWork.SaveChangesAsync();
            
            // Aplicar promoção se houver
            if (calculation.HasPromotion && calculation.PromotionId.HasValue)
            {
                // Same promotion rule as above: it needs both HasPromotion and a PromotionId
                // value.
                await _promotionHelper.AddPromotionToItemAsync(
                    savedComplement.Id,
                    calculation.PromotionId.Value
                );
            }
            
            // Processar movimentação de estoque do complemento
            await _stockMovementHelper.ProcessStockMovementAsync(
                savedComplement,
                user.Id,
                serverDateTime
            );
            
            // Summed the same way as in the other method; the combo processing in
            // ComboProcessingHelper awaits this call without using the returned total.
            totalComplementValue += calculation.TotalPrice;
        }
        
        return totalComplementValue;
    }
}

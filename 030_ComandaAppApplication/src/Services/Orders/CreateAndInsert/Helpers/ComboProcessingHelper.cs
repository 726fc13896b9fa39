/*
 * Turns one combo line of an order request into saved order items: a grouping item of combo type,
 * then one child item per combo entry, each with its complements and a stock movement.
 * ComboCalculationsHelper prices the entries first. Those results are matched to the request
 * entries by position and drive every child item and the final total. Changes are saved after each
 * insert so that later rows can point at the saved parent's Id. The grouping item is written with
 * zero values and updated once the children's total is known.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;

/// <summary>
/// Helper para processamento de itens de combo
/// Responsabilidade única: Processar itens de combo incluindo itens filhos e complementos
/// </summary>
public class ComboProcessingHelper
{
    /// <summary>
    /// _unitOfWork both adds and saves each item right away, so SaveChangesAsync runs once per
    /// inserted item and once more after the grouping item is updated.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;
    private readonly ProductNameHelper _productNameHelper;
    private readonly ItemCreationHelper _itemCreationHelper;
    private readonly ComboCalculationsHelper _comboCalculationsHelper;
    private readonly ComplementProcessingHelper _complementProcessingHelper;
    private readonly StockMovementHelper _stockMovementHelper;
    
    public ComboProcessingHelper(
        IUnitOfWork unitOfWork,
        ProductNameHelper productNameHelper,
        ItemCreationHelper itemCreationHelper,
        ComboCalculationsHelper comboCalculationsHelper,
        ComplementProcessingHelper complementProcessingHelper,
        StockMovementHelper stockMovementHelper)
    {
        _unitOfWork = unitOfWork;
        _productNameHelper = productNameHelper;
        _itemCreationHelper = itemCreationHelper;
        _comboCalculationsHelper = comboCalculationsHelper;
        _complementProcessingHelper = complementProcessingHelper;
        _stockMovementHelper = stockMovementHelper;
    }
    
    /// <summary>
    /// Processa um item de combo e seus subitens e complementos
    /// </summary>
    public async Task<decimal> ProcessComboAsync(
        int orderId,
        OrderItemRequest item,
        User user,
        DateTime serverDateTime)
    {
        // Calcular todos os itens do combo
        var calculations = await _comboCalculationsHelper
            .CalculateComboItemsAsync(item.ComboItems, item.ProductDetailId);
        
        // Obter nome do produto do combo
        string productName = await _productNameHelper.GetProductNameAsync(item.ProductDetailId);
        
        // Criar item agrupador do combo
        var groupingItem = new OrderItem
        {
            OrderId = orderId,
            ProductDetailId = item.ProductDetailId,
            Quantity = 0,
            UnitValue = 0,
            CostPrice = 0,
            OrderItemTypeId = (int)OrderItemTypes.Combo,
            ItemValue = 0,
            ComplementValue = 0,
            ChildValue = 0,
            TotalValue = 0,
            ProductName = productName,
            Details = item.FreeObservation ?? String.Empty,
            CollaboratorId = user.ContactId,
            RegistrationDateTime = serverDateTime,
            Printed = 'N',
            TableJunction = 'N',
            PrintedConsumptionForm = 'N',
            OrderOriginId = 2
        };
        
        // The grouping item starts with zero quantity and zero values because its totals depend on
        // the children, which do not exist yet; they are filled in by the update further down.
        var savedGroupingItem = await _unitOfWork
            .AddWithoutCommitAsync(groupingItem);
        // Saving here, before any child is created, is what makes savedGroupingItem.Id usable as
        // the parent reference given to every child.
        await _unitOfWork.SaveChangesAsync();
        
        // Processar itens do combo
        decimal totalComboValue = await ProcessComboItemsAsync(
            savedGroupingItem.Id, orderId, item.ComboItems, calculations, user, serverDateTime);
        
        // Atualizar item agrupador com valores calculados
        savedGroupingItem.ChildValue = totalComboValue;
        // Both ChildValue and TotalValue receive the children's sum, while ItemValue and
        // ComplementValue stay zero; for example, children priced 10 and 5.50 give 15.50 in each
        // field.
        savedGroupingItem.TotalValue = totalComboValue;
        await _unitOfWork.UpdateAsync(savedGroupingItem);
        
        // The update only reaches storage with this second save, and the value returned to the
        // caller is the same total that was stored.
        await _unitOfWork.SaveChangesAsync();
        
        return totalComboValue;
    }
    
    /// <summary>
    /// Processa os itens filhos de um combo
    /// </summary>
    private async Task<decimal> ProcessComboItemsAsync(
        int agrupadorId,
        int orderId,
        List<ComboItemRequest> comboItems,
        List<ComboItemCalculationAggregates> calculations,
        User user,
        DateTime serverDateTime)
    {
        // Adds up calculation.TotalPrice for each child; with no combo entries the loop never runs
        // and the result is 0.
        decimal totalComboValue = 0;
        
        for (int i = 0; i < comboItems.Count; i++)
        {
            var comboItem = comboItems[i];
            // calculations is read at the same index as comboItems, so it must hold at least as
            // many entries, in the same order as the request list.
            var calculation = calculations[i];
            
            // Obter nome do produto filho
            string productName = await _productNameHelper
                .GetProductNameAsync(comboItem.ProductDetailId);
            
            // Criar ProductCalculationAggregates para compatibilidade
            var productCalculation = new ProductCalculationAggregates
            {
                ProductDetail = calculation.ProductDetail,
                UnitPrice = calculation.UnitPrice,
                CostPrice = calculation.CostPrice,
                TotalPrice = calculation.ItemPrice,
                HasPromotion = false,
                IsPromotionApplied = false
            };
            
            // Criar item filho do combo
            var comboOrderItem = _itemCreationHelper.CreateOrderItem(
                orderId,
                calculation.ProductDetail.ProductId,
                comboItem.ProductDetailId,
                productName,
                comboItem.Quantity,
                comboItem.FreeObservation,
                user,
                productCalculation,
                calculation.ComplementSum,
                0,
                4, // Tipo 4 = Item de combo
                serverDateTime,
                agrupadorId
            );
            
            // Each child is saved immediately so that savedComboItem.Id exists before its
            // complements are attached to it.
            var savedComboItem = await _unitOfWork
                .AddWithoutCommitAsync(comboOrderItem);
            await _unitOfWork.SaveChangesAsync();
            
            // Processar complementos do item
            if (comboItem.Complements.Count > 0)
            {
                // Complements go through the combo-child variant, which throws if
                // calculation.ComplementCalculations and comboItem.Complements differ in count;
                // the total it returns is not added here.
                await _complementProcessingHelper.ProcessComplementsCommonAsync(
                    savedComboItem.Id,
                    orderId,
                    comboItem.Complements,
                    calculation.ComplementCalculations,
                    user,
                    serverDateTime
                );
            }
            
            // Processar movimentação de estoque do item do combo
            await _stockMovementHelper.ProcessStockMovementAsync(
                savedComboItem,
                user.Id,
                serverDateTime
            );
            
            // The combo total adds calculation.TotalPrice, while the child row was built with
            // ItemPrice as its total, so the grouping item's values come from TotalPrice.
            totalComboValue += calculation.TotalPrice;
        }
        
        return totalComboValue;
    }
}

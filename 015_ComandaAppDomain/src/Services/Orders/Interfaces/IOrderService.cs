/*
 * Lists recently ordered items for a user, and finishes an order, returning the loyalty result
 * produced by finishing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Orders.Interfaces;

public interface IOrderService
{   
    Task<List<RecentItemsResponseDto>> RecentItems(User user);
    Task<LoyaltyOrderResult> FinishOrder(FinishOrderRequestDto request, User user);
}

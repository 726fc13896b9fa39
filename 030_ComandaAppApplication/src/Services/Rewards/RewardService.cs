/*
 * Credits loyalty rewards for one order and reports balances afterwards. ProcessRewardsPoints
 * first checks that the order qualifies. It then runs every active points/stamps campaign through
 * GeneratePoints and every active cashback campaign through GenerateCashback. Both paths load or
 * create the client's CampaignContact, check its stored balance against the last statement, and
 * write one credit statement per qualifying item while carrying a running balance. The final
 * balance is then stored back on the contact. All writes go through the shared unit of work, which
 * is rolled back if any step throws. VerifyPointsForRedemption and GetCashbackBalance only read
 * contact balances from active campaigns.
 */
using ComandaApp.Contracts.Responses.Orders.Reward;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Rewards;

namespace ComandaApp.Application.Services.Rewards;

/// <summary>
/// Serviço para processamento de pontuação e recompensas
/// </summary>
public class RewardService(
    IUnitOfWork unitOfWork,
    IReadOnlyRewardsRepository rewardRepository,
    IReadOnlyOrderRepository orderRepository,
    IReadOnlyOrderItemRepository orderItemRepository) : IRewardService
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IReadOnlyRewardsRepository _rewardRepository = rewardRepository;
    private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository = orderItemRepository;

    /// <summary>
    /// Processa pontuação para um pedido finalizado
    /// </summary>
    /// <param name="orderId">ID do pedido</param>
    /// <param name="reprocessOrder">Reprocessar um pedido modificado</param>
    /// <returns>Resultado do processamento</returns>
    public async Task<RewardsOrderResponse> ProcessRewardsPoints(int orderId, bool reprocessOrder = false)
    {
        var result = new RewardsOrderResponse();
        var summaries = new List<RewardOrderSummaryResponse>();

        try
        {
            // Validações kafkianas
            var order = await ValidateOrderEligibility(orderId, reprocessOrder);
            // An ineligible or missing order returns an empty response with no client name and no
            // campaigns, and nothing is written.
            if (order == null) return result;

            // A contact id is guaranteed by validation, but the contact entity may still be
            // absent, so the name falls back to an empty string.
            result.ClientName = order.ClientContact?.Name ?? string.Empty;

            // Processa Pontos e Carimbos
            var pointCampaigns = await GetActiveCampaigns(RewardCampaignType.PointsStamps);
            // Points campaigns run before cashback campaigns, so any points statements are saved
            // before cashback statements are created for the same order.
            foreach (var campaign in pointCampaigns)
            {
                var summary = await GeneratePoints(campaign, orderId, reprocessOrder);
                if (summary != null) summaries.Add(summary);
            }

            // Processa Cashback
            var cashbackCampaigns = await GetActiveCampaigns(RewardCampaignType.Cashback);
            foreach (var campaign in cashbackCampaigns)
            {
                var summary = await GenerateCashback(campaign, orderId, reprocessOrder);
                if (summary != null) summaries.Add(summary);
            }

            // Monta a resposta final se houver ganhos
            if (summaries.Count > 0 && summaries.Sum(s => s.TotalEarned) > 0)
            {
                var types = summaries.Where(s => s.TotalEarned > 0).GroupBy(s => s.Campaign?.Type).Select(g => g.Key).ToList();
                bool hasPoints = types.Any(t => t == "Pontos" || t == "Carimbos");
                bool hasCashback = types.Any(t => t == "Cashback");

                // Campaigns whose summary earned zero are left out, so the response holds one
                // entry per campaign that actually credited something.
                result.Campaigns = summaries.Where(s => s.TotalEarned > 0).Select(s => MapToPointingSummary(s)).ToList();
            }

            return result;
        }
        catch
        {
            // Any exception, including the inconsistent-balance check, rolls back pending work and
            // is rethrown to the caller.
            await _unitOfWork.RollbackAsync();
            throw;
        }
    }

    private async Task<Order?> ValidateOrderEligibility(int orderId, bool reprocessOrder)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
        
        if (order == null) return null;
        if (!order.ClientContactId.HasValue) return null;
        if (IsOnlineIntegratedOrder(order)) return null;
        // A closed order is normally rejected, but reprocessOrder lets a modified, already closed
        // order be credited again.
        if (!reprocessOrder && order.CloseDate.HasValue) return null;
        // Soft-deleted orders never earn rewards, even when reprocessing.
        if (order.DeleteDate.HasValue) return null;

        return order;
    }

    private static bool IsOnlineIntegratedOrder(Order order)
    {
        // Orders from these two origins are treated as online-integrated and are excluded from
        // rewards.
        return order.OriginOrderId == (int)Domain.Enums.OrderOrigin.MeldaNiaAppSite || order.OriginOrderId == (int)Domain.Enums.OrderOrigin.DeliveryHub;
    }

    private async Task<List<Campaign>> GetActiveCampaigns(RewardCampaignType type)
    {
        // The enum maps to campaign type names stored as text: "Cashback" alone, or "Pontos" and
        // "Carimbos" together.
        var campaignTypes = type == RewardCampaignType.Cashback 
            ? new[] { "Cashback" }
            : new[] { "Pontos", "Carimbos" };
            
        return await _rewardRepository.GetActiveCampaignsAsync(campaignTypes);
    }

    private async Task<RewardOrderSummaryResponse?> GeneratePoints(Campaign campaign, int orderId, bool reprocessOrder)
    {
        var summary = new RewardOrderSummaryResponse { Campaign = MapCampaignData(campaign) };

        // Obter ou criar CampaignContact
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
        // The order is fetched again here because only its id is passed in, and the client contact
        // id is needed to find the campaign contact.
        if (order == null || !order.ClientContactId.HasValue) return null;

        var campaignContact = await GetOrCreateCampaignContact(campaign.Id, order.ClientContactId.Value);
        // The returned balance is the starting point for this run's statements, and it throws if
        // the stored balance disagrees with the last statement.
        var currentBalance = await ValidateBalanceConsistency(campaignContact);

        // Buscar produtos elegíveis para pontuação
        var purchaseItems = await _rewardRepository.GetCampaignPurchaseItemsAsync(campaign.Id);
        var eligibleItems = await GetEligibleOrderItems(orderId);

        // Only top-level items are scored; items with a ParentId, such as complements, never earn
        // points on their own.
        foreach (var item in eligibleItems.Where(i => !i.ParentId.HasValue))
        {
            // Items the repository already reports in a statement are skipped, so a repeated run
            // does not credit the same item again through this check.
            if (!await IsItemEligible(item.Id)) continue;
            if (!purchaseItems.Any(p => p.ProductDetailId == item.ProductDetailId)) continue;

            // Points are quantity times the campaign rate, with a missing quantity counting as
            // zero. For example, 3 units at 2 points each give 6 points.
            var points = (item.Quantity ?? 0) * campaign.PurchasePoints;
            await CreatePointsStatement(campaignContact, item, currentBalance, points, campaign);
            summary.TotalEarned += points;
            // The running balance becomes the previous balance of the next item's statement, so
            // the statements chain together. For example, 10 + 6 gives 16, and the next statement
            // starts at 16.
            currentBalance += points;
        }

        campaignContact.CurrentBalance = currentBalance;
        // UpdateDate only changes when the resulting balance is positive.
        if (campaignContact.CurrentBalance > 0) campaignContact.UpdateDate = DateTime.Now;
        
        await _rewardRepository.UpdateCampaignContactAsync(campaignContact);
        
        summary.Success = true;
        summary.FinalBalance = currentBalance;
        // The contact is updated even when nothing was earned, but a zero-earning campaign returns
        // null and is not summarized.
        return summary.TotalEarned > 0 ? summary : null;
    }

    private async Task<RewardOrderSummaryResponse?> GenerateCashback(Campaign campaign, int orderId, bool reprocessOrder)
    {
        var summary = new RewardOrderSummaryResponse { Campaign = MapCampaignData(campaign) };
        
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
        if (order == null || !order.ClientContactId.HasValue) return null;

        // Expiry is compared by date only, so a campaign still credits on its limit day and stops
        // the day after.
        if (campaign.LimitDate.HasValue && campaign.LimitDate.Value.Date < DateTime.Now.Date)
            return null;

        var campaignContact = await GetOrCreateCampaignContact(campaign.Id, order.ClientContactId.Value);
        var currentBalance = await ValidateBalanceConsistency(campaignContact);

        var cashbackProducts = await _rewardRepository.GetCampaignPurchaseItemsAsync(campaign.Id);
        var eligibleItems = await GetEligibleOrderItems(orderId);
        
        // A cashback campaign with no configured products credits nothing. Otherwise, only order
        // items whose ProductDetailId matches a configured product remain.
        if (cashbackProducts.Count > 0) 
            eligibleItems = eligibleItems.Where(i => cashbackProducts.Any(p => p.ProductDetailId == i.ProductDetailId)).ToList();
        else 
            return null;

        // A positive Validity gives the credit an expiry date that many days from today at
        // midnight. For example, 30 gives today + 30. A value of zero or less leaves it without
        // expiry.
        DateTime? cbValidity = campaign.Validity > 0 ? DateTime.Now.AddDays(campaign.Validity).Date : null;

        foreach (var item in eligibleItems)
        {
            if (!await IsItemEligible(item.Id)) continue;
            // An item qualifies with a positive quantity, or, when complements count, with a
            // positive value including complements. Unlike points, this loop does not exclude
            // child items.
            if (!(item.Quantity > 0 || (campaign.CheckComplements == 'S' && GetItemTotalWithComplements(item) > 0))) continue;

            decimal cbValue = campaign.CheckComplements == 'S' ? GetItemTotalWithComplements(item) : (item.ItemValue ?? 0);
            // PurchasePoints is read as a percentage and the result is rounded to two decimals.
            // For example, an item value of 25.00 plus a complement value of 5.00 at 10% gives
            // 3.00, or 2.50 without complements.
            decimal cashbackValue = Math.Round(cbValue * (campaign.PurchasePoints / 100m), 2);

            await CreateCashbackStatement(campaignContact, item, currentBalance, cashbackValue, campaign, cbValidity);
            summary.TotalEarned += cashbackValue;
            currentBalance += cashbackValue;
        }

        campaignContact.CurrentBalance = currentBalance;
        if (campaignContact.CurrentBalance > 0) campaignContact.UpdateDate = DateTime.Now;
        
        await _rewardRepository.UpdateCampaignContactAsync(campaignContact);
        
        summary.Success = true;
        summary.FinalBalance = currentBalance;
        return summary.TotalEarned > 0 ? summary : null;
    }

    private async Task<CampaignContact> GetOrCreateCampaignContact(int campaignId, int contactId)
    {
        // The contact is looked up by the pair of campaign and client, so each client has at most
        // one balance row per campaign from this path.
        var campaignContact = await _rewardRepository.GetCampaignContactAsync(campaignId, contactId);
        
        if (campaignContact == null)
        {
            campaignContact = new CampaignContact
            {
                CampaignId = campaignId,
                ContactId = contactId,
                CurrentBalance = 0,
                InsertDate = DateTime.Now
            };
            // A new contact is saved immediately so it receives its Id, which the statements
            // reference as CampaignContactId.
            await _rewardRepository.CreateCampaignContactAsync(campaignContact);
            await _unitOfWork.SaveChangesAsync();
        }
        
        return campaignContact;
    }

    private async Task<decimal> ValidateBalanceConsistency(CampaignContact campaignContact)
    {
        var existingStatements = await _rewardRepository.GetCampaignStatementsAsync(campaignContact.Id);
        
        if (existingStatements.Count > 0)
        {
            // The statement with the highest Id is taken as the latest, and its FinalBalance must
            // equal the contact's CurrentBalance.
            var lastStatement = existingStatements.OrderBy(s => s.Id).Last();
            var lastStatementBalance = lastStatement.FinalBalance;
            
            if (lastStatementBalance != campaignContact.CurrentBalance)
            {
                // Em caso de inconsistência real em produção, lançar exceção
                throw new InvalidOperationException("Saldo inconsistente. Contate o suporte.");
            }
            
            return lastStatementBalance;
        }
        
        // With no statements yet, the balance starts at zero, regardless of the value stored on
        // the contact.
        return 0;
    }

    private async Task<List<OrderItem>> GetEligibleOrderItems(int orderId)
    {
        var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);
        var statements = new List<CampaignStatement>();
        
        // Soft-deleted items and service-type items are excluded before any campaign-specific
        // filtering.
        return orderItems.Where(item => 
            !item.DeleteDate.HasValue &&
            item.OrderItemTypeId != (int)OrderItemTypes.Service &&
            !statements.Any(s => s.OrderItemId == item.Id) // Not already processed
        ).ToList();
    }

    private async Task<bool> IsItemEligible(int itemId)
    {
        var existingItems = await _rewardRepository.HasItemInStatementsAsync(itemId);
        return !existingItems;
    }

    private async Task CreatePointsStatement(CampaignContact campaignContact, OrderItem item, decimal previousBalance, decimal points, Campaign campaign)
    {
        // Only amounts above 1 use the plural currency name. Exactly 1 point, or a fraction of
        // one, uses the singular.
        var currencyName = points > 1 ? campaign.CurrencyPlural : campaign.CurrencySingular;

        var statement = new CampaignStatement
        {
            CampaignContactId = campaignContact.Id,
            OrderItemId = item.Id,
            PreviousBalance = previousBalance,
            CreditValue = points,
            DebitValue = null,
            FinalBalance = previousBalance + points,
            Observation = $"Ganhou {points} {currencyName} pela compra de {item.Quantity} {item.ProductName} [Pedido {item.OrderId}]",
            InsertDate = DateTime.Now
        };
        
        await _rewardRepository.CreateCampaignStatementAsync(statement);
        // Each points statement is saved as soon as it is created, one save per credited item.
        await _unitOfWork.SaveChangesAsync();
    }

    private async Task CreateCashbackStatement(CampaignContact campaignContact, OrderItem item, decimal previousBalance, decimal cashbackValue, Campaign campaign, DateTime? validity)
    {
        // When complements count toward cashback, the observation text marks the credit with a
        // complements suffix.
        string complementsText = campaign.CheckComplements == 'S' ? " +Compl." : "";
        
        var statement = new CampaignStatement
        {
            CampaignContactId = campaignContact.Id,
            OrderItemId = item.Id,
            PreviousBalance = previousBalance,
            CreditValue = cashbackValue,
            DebitValue = null,
            FinalBalance = previousBalance + cashbackValue,
            Observation = $"Ganhou {campaign.PurchasePoints}% de Cashback ({cashbackValue:F2}) pela compra de {item.Quantity} {item.ProductName}{complementsText} [Pedido {item.OrderId}]",
            ValidityDate = validity,
            InsertDate = DateTime.Now
        };
        
        await _rewardRepository.CreateCampaignStatementAsync(statement);
    }

    private static decimal GetItemTotalWithComplements(OrderItem item)
    {
        // The addition is lifted over nullable values, so if either the item value or the
        // complement value is null, the total is 0 rather than a partial sum.
        return (item.ItemValue + item.ComplementValue) ?? 0;
    }

    private static CampaignResponse MapCampaignData(Campaign campaign)
    {
        return new CampaignResponse
        {
            Name = campaign.Name,
            Type = campaign.Type,
            CurrencyPlural = campaign.CurrencyPlural,
            CurrencySingular = campaign.CurrencySingular
        };
    }

    /// <summary>
    /// Verifica se o cliente possui pontos suficientes para resgate de recompensa
    /// </summary>
    /// <param name="contactId">ID do contato/cliente</param>
    /// <returns>True se tem pontos suficientes, False caso contrário</returns>
    public async Task<bool> VerifyPointsForRedemption(int contactId)
    {
        var activeCampaigns = await GetActiveCampaigns(RewardCampaignType.PointsStamps);

        foreach (var campaign in activeCampaigns)
        {
            var campaignContact = await _rewardRepository.GetCampaignContactAsync(campaign.Id, contactId);
            var currentBalance = campaignContact?.CurrentBalance;
            var exchangePoints = campaign.ExchangePoints;

            // A missing contact gives a null balance, which makes this comparison false. The
            // method returns true on the first campaign whose balance reaches its exchange
            // threshold.
            if (currentBalance >= exchangePoints)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Obtém o saldo atual de cashback do cliente em todas as campanhas ativas
    /// </summary>
    /// <param name="contactId">ID do contato/cliente</param>
    /// <returns>Saldo total de cashback</returns>
    public async Task<decimal> GetCashbackBalance(int contactId)
    {
        var cashbackCampaigns = await GetActiveCampaigns(RewardCampaignType.Cashback);

        decimal totalBalance = 0;

        foreach (var campaign in cashbackCampaigns)
        {
            var campaignContact = await _rewardRepository.GetCampaignContactAsync(campaign.Id, contactId);

            if (campaignContact != null)
            {
                // Balances are added up across all active cashback campaigns. A campaign where the
                // client has no contact adds nothing, so an unknown client gets 0.
                totalBalance += campaignContact.CurrentBalance;
            }
        }

        return totalBalance;
    }

    /// <summary>
    /// Mapeia RewardOrderSummaryResponse para CampaignsResponse usado na OrderResponse
    /// </summary>
    /// <param name="summary">Resumo da recompensa processada</param>
    /// <returns>CampaignsResponse para exibição no pedido</returns>
    private static CampaignsResponse MapToPointingSummary(RewardOrderSummaryResponse summary)
    {
        return new CampaignsResponse
        {
            Description = summary.Campaign?.Name ?? string.Empty,
            Earned = FormatEarnedDescription(summary),
            Balance = FormatBalanceDescription(summary)
        };
    }

    /// <summary>
    /// Formata descrição dos pontos ganhos
    /// </summary>
    /// <param name="summary">Resumo da recompensa</param>
    /// <returns>Descrição formatada dos pontos ganhos</returns>
    private static string FormatEarnedDescription(RewardOrderSummaryResponse summary)
    {
        if (summary.Campaign?.Type == "Cashback")
        {
            // Cashback amounts are formatted as currency using the current culture.
            return summary.TotalEarned.ToString("C");
        }
        else
        {
            var currencyName = summary.TotalEarned > 1 ? summary.Campaign?.CurrencyPlural : summary.Campaign?.CurrencySingular;
            // Points are shown without decimals, followed by the campaign's currency name chosen
            // by the same rule of plural only above 1.
            return $"{summary.TotalEarned:N0} {currencyName}";
        }
    }

    /// <summary>
    /// Formata descrição do saldo atual
    /// </summary>
    /// <param name="summary">Resumo da recompensa</param>
    /// <returns>Descrição formatada do saldo</returns>
    private static string FormatBalanceDescription(RewardOrderSummaryResponse summary)
    {
        if (summary.Campaign?.Type == "Cashback")
        {
            return summary.FinalBalance.ToString("C");
        }
        else
        {
            // A points balance of zero or less is shown as a bare "0", without a currency name.
            if (summary.FinalBalance > 0)
            {
                var currencyName = summary.FinalBalance > 1 ? summary.Campaign?.CurrencyPlural : summary.Campaign?.CurrencySingular;
                return $"{summary.FinalBalance:N0} {currencyName}";
            }
            else
            {
                return "0";
            }
        }
    }
}

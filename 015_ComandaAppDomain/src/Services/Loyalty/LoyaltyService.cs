/*
 * Credits loyalty points, stamps and cashback for one client's order, then builds the text
 * summaries shown to the user. ProcessLoyaltyPoints validates the order and loads the active
 * campaigns of each kind. It runs GeneratePoints or GenerateCashback for each campaign; each one
 * gets or creates the client's campaign contact, checks its stored balance against the last
 * statement, and writes one statement per qualifying order item while carrying a running balance.
 * Items that already appear in any statement are skipped, so a rerun does not credit them again.
 * Any exception rolls back the unit of work and is rethrown. Two read methods check the redemption
 * threshold and sum cashback balances.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Loyalty;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Loyalty.Interfaces;

namespace ComandaApp.Domain.Services.Loyalty
{
    /// <summary>
    /// Implementacao do servico de fidelidade
    /// </summary>
    public class LoyaltyService : ILoyaltyService
    {
        /// <summary>
        /// Unit of work used to save new contacts and points statements as soon as they are
        /// written, and to roll back when processing fails.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Source of active campaigns, campaign contacts, campaign product lists and statements; it
        /// also receives new contacts, new statements and balance updates.
        /// </summary>
        private readonly IReadOnlyLoyaltyRepository _loyaltyRepository;
        private readonly IReadOnlyOrderRepository _orderRepository;
        private readonly IReadOnlyOrderItemRepository _orderItemRepository;

        public LoyaltyService(
            IUnitOfWork unitOfWork,
            IReadOnlyLoyaltyRepository loyaltyRepository,
            IReadOnlyOrderRepository orderRepository,
            IReadOnlyOrderItemRepository orderItemRepository)
        {
            _unitOfWork = unitOfWork;
            _loyaltyRepository = loyaltyRepository;
            _orderRepository = orderRepository;
            _orderItemRepository = orderItemRepository;
        }

        /// <inheritdoc/>
        public async Task<LoyaltyOrderResult> ProcessLoyaltyPoints(int orderId, bool reprocessOrder = false)
        {
            // Option starts as NoPointsGenerated and changes only to OrderNotEligible,
            // PointingPerformed or NoCampaigns below.
            var result = new LoyaltyOrderResult
            {
                VisualizationMode = LoyaltyVisualizationMode.Pointing,
                Option = LoyaltyOption.NoPointsGenerated
            };

            var summaries = new List<LoyaltyOrderSummaryResult>();

            try
            {
                // Passo 1: Validar se o pedido pode gerar pontos
                var order = await ValidateOrderEligibility(orderId, reprocessOrder);
                // Every failed check in ValidateOrderEligibility yields null, so all reasons for
                // refusal end up as OrderNotEligible.
                if (order == null)
                {
                    result.Option = LoyaltyOption.OrderNotEligible;
                    return result;
                }

                // The client name is filled only for eligible orders; a missing contact gives an
                // empty string.
                result.ClientName = order.ClientContact?.Name ?? string.Empty;

                // Passo 2: Buscar campanhas ativas de PONTOS
                var pointsCampaigns = await GetActiveCampaigns(LoyaltyCampaignType.PointsStamps);

                // Passo 3: Processar campanhas de PONTOS
                foreach (var campaign in pointsCampaigns)
                {
                    // Each generator reloads the order itself and returns null when nothing was
                    // earned, so only campaigns that credited something reach summaries.
                    var pointsSummary = await GeneratePoints(campaign, orderId, reprocessOrder);
                    if (pointsSummary != null)
                    {
                        summaries.Add(pointsSummary);
                    }
                }

                // Passo 4: Buscar campanhas ativas de CASHBACK
                var cashbackCampaigns = await GetActiveCampaigns(LoyaltyCampaignType.Cashback);

                // Passo 5: Processar campanhas de CASHBACK
                foreach (var campaign in cashbackCampaigns)
                {
                    // Cashback runs after points, and the already-credited check is keyed by item
                    // Id alone, so an item credited by a points campaign can be skipped here.
                    var cashbackSummary = await GenerateCashback(campaign, orderId, reprocessOrder);
                    if (cashbackSummary != null)
                    {
                        summaries.Add(cashbackSummary);
                    }
                }

                // Passo 6: Montar resultado
                if (summaries.Count > 0)
                {
                    // The generators drop zero-earning summaries, so a non-empty list normally
                    // sums above zero; this check still refuses a total of zero or less.
                    if (summaries.Sum(s => s.TotalEarned) > 0)
                    {
                        result.Option = LoyaltyOption.PointingPerformed;

                        // Determinar tipo de exibicao
                        var hasPoints = summaries
                            .Where(s => s.TotalEarned > 0)
                            .GroupBy(s => s.Campaign?.Type)
                            .Select(g => g.Key)
                            .ToList()
                            .Any(t => t == "Pontos" || t == "Carimbos");

                        // The display kind comes from the type strings of the earning campaigns:
                        // Pontos or Carimbos count as points, Cashback counts as cashback.
                        var hasCashback = summaries
                            .Where(s => s.TotalEarned > 0)
                            .GroupBy(s => s.Campaign?.Type)
                            .Select(g => g.Key)
                            .ToList()
                            .Any(t => t == "Cashback");

                        // If neither kind matches, for example because a campaign has some other
                        // type string, ExhibitionType keeps its default value.
                        if (hasPoints && hasCashback)
                            result.ExhibitionType = LoyaltyExhibitionType.Both;
                        else if (hasPoints)
                            result.ExhibitionType = LoyaltyExhibitionType.Points;
                        else if (hasCashback)
                            result.ExhibitionType = LoyaltyExhibitionType.Cashback;

                        // Only earning summaries are turned into display text.
                        result.Summaries = summaries
                            .Where(s => s.TotalEarned > 0)
                            .Select(s => MapToPointingSummary(s))
                            .ToList();
                    }
                }
                else if (pointsCampaigns.Count == 0 && cashbackCampaigns.Count == 0)
                {
                    // Reached only when nothing was earned and no active campaign of either kind
                    // exists; when campaigns exist but earn nothing, Option stays
                    // NoPointsGenerated.
                    result.Option = LoyaltyOption.NoCampaigns;
                }
            }
            catch
            {
                // Catches every exception, including the inconsistent-balance error, rolls back
                // through the unit of work, and rethrows the original exception so callers still
                // see it.
                await _unitOfWork.RollbackAsync();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Valida se o pedido pode gerar pontos de fidelidade
        /// </summary>
        private async Task<Order?> ValidateOrderEligibility(int orderId, bool reprocessOrder)
        {
            // The checks run in order and the first one that fails returns null, so callers cannot
            // tell which rule refused the order.
            var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
            if (order == null)
                return null;

            // Verificar se tem cliente identificado
            if (order.ClientContactId == null)
                return null;

            // Verificar se nao eh pedido online nao integrado (OriginOrderId 6 ou 7)
            if (IsOnlineIntegratedOrder(order))
                return null;

            // Se nao eh reprocessamento, verificar se ja foi lancado
            if (!reprocessOrder)
            {
                // A closed order is refused on a first run; with reprocessOrder true a closed
                // order passes, and IsItemEligible then skips the items that already have
                // statements.
                if (order.CloseDate != null)
                    return null;
            }

            // Verificar se nao esta cancelado
            if (order.DeleteDate != null)
                return null;

            return order;
        }

        /// <summary>
        /// Verifica se o pedido eh de origem online nao integrado
        /// </summary>
        private static bool IsOnlineIntegratedOrder(Order order)
        {
            // True for the two listed origin values; orders with either origin are excluded from
            // loyalty.
            return order.OriginOrderId == (int)Enums.OrderOrigin.MeldaNiaAppSite || order.OriginOrderId == (int)Enums.OrderOrigin.DeliveryHub;
        }

        /// <summary>
        /// Busca campanhas ativas por tipo
        /// </summary>
        private async Task<List<Campaign>> GetActiveCampaigns(LoyaltyCampaignType type)
        {
            // Any type other than Cashback maps to the points and stamps type strings, the same
            // strings the summary display checks later.
            string[] types = type == LoyaltyCampaignType.Cashback
                ? new[] { "Cashback" }
                : new[] { "Pontos", "Carimbos" };

            return await _loyaltyRepository.GetActiveCampaignsAsync(types);
        }

        /// <summary>
        /// Gera pontos para uma campanha especifica
        /// </summary>
        private async Task<LoyaltyOrderSummaryResult?> GeneratePoints(Campaign campaign, int orderId, bool reprocessOrder)
        {
            // Campaign data is copied first so the summary carries the name and currency words the
            // formatters need.
            var summary = new LoyaltyOrderSummaryResult
            {
                Campaign = MapCampaignData(campaign)
            };

            // The order is reloaded for each campaign; a missing order or client yields null and
            // nothing is written.
            var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
            if (order?.ClientContactId == null)
                return null;

            // Obter ou criar CampaignContact
            var campaignContact = await GetOrCreateCampaignContact(campaign.Id, order.ClientContactId.Value);

            // Validar consistencia de saldo
            var currentBalance = await ValidateBalanceConsistency(campaignContact);

            // Buscar itens de compra elegíveis da campanha
            var purchaseItems = await _loyaltyRepository.GetCampaignPurchaseItemsAsync(campaign.Id);

            // Buscar itens do pedido
            var orderItems = await GetEligibleOrderItems(orderId);

            // Considerar somente itens sem item pai
            foreach (var item in orderItems.Where(i => i.ParentId == null))
            {
                // Verificar se item ainda nao foi pontuado
                var eligible = await IsItemEligible(item.Id);
                // The check is keyed only by item Id, so an item with a statement from any
                // campaign is skipped; this also keeps reprocessing from crediting an item twice.
                if (!eligible) continue;

                // Verificar se o item eh um produto participante da campanha
                var isCampaignProduct = purchaseItems.Any(p =>
                    p.ProductDetailId == item.ProductDetailId);
                // Items whose product detail is not in the campaign product list earn nothing
                // here.
                if (!isCampaignProduct) continue;

                // Calcular pontos pela quantidade do item
                var points = (item.Quantity ?? 0) * campaign.PurchasePoints;

                // Example: Quantity 3 and PurchasePoints 10 give 30 points, and a running balance
                // of 50 makes the statement go from 50 to 80. A null Quantity gives 0 points, but
                // a statement is still written, which also marks the item as used.
                await CreatePointsStatement(campaignContact, item, currentBalance, points, campaign);

                summary.TotalEarned += points;
                // The running balance becomes the next item's PreviousBalance, so each statement's
                // FinalBalance equals the next one's PreviousBalance.
                currentBalance += points;
            }

            // Atualizar saldo do CampaignContact
            campaignContact.CurrentBalance = currentBalance;
            // UpdateDate is set only when the balance is positive; the contact is updated either
            // way.
            if (campaignContact.CurrentBalance > 0)
            {
                campaignContact.UpdateDate = DateTime.Now;
            }
            await _loyaltyRepository.UpdateCampaignContactAsync(campaignContact);

            summary.Success = true;
            summary.FinalBalance = currentBalance;

            // Null means no credit; the Success and FinalBalance values set above are then
            // discarded.
            return summary.TotalEarned > 0 ? summary : null;
        }

        /// <summary>
        /// Gera cashback para uma campanha especifica
        /// </summary>
        private async Task<LoyaltyOrderSummaryResult?> GenerateCashback(Campaign campaign, int orderId, bool reprocessOrder)
        {
            var summary = new LoyaltyOrderSummaryResult
            {
                Campaign = MapCampaignData(campaign)
            };

            var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
            if (order?.ClientContactId == null)
                return null;

            // Verificar se campanha expirou por data
            if (campaign.LimitDate.HasValue && campaign.LimitDate.Value.Date < DateTime.Now.Date)
                return null;

            // Obter ou criar CampaignContact
            var campaignContact = await GetOrCreateCampaignContact(campaign.Id, order.ClientContactId.Value);

            // Validar consistencia de saldo
            var currentBalance = await ValidateBalanceConsistency(campaignContact);

            // Buscar produtos de cashback da campanha
            var cashbackProducts = await _loyaltyRepository.GetCampaignPurchaseItemsAsync(campaign.Id);

            // Buscar itens do pedido
            var orderItems = await GetEligibleOrderItems(orderId);

            // Manter somente itens que sao produtos de cashback da campanha
            if (cashbackProducts.Count > 0)
            {
                // Only items whose product detail is in the campaign list remain; parent and child
                // items are both kept, unlike in the points path.
                orderItems = orderItems
                    .Where(item => cashbackProducts.Any(p => p.ProductDetailId == item.ProductDetailId))
                    .ToList();
            }
            else
            {
                // With no product list there is no cashback, although the contact was already
                // fetched or created and saved above.
                return null;
            }

            // Calcular data de validade do cashback
            DateTime? validity = null;
            // Example: Validity 30 gives midnight of the day 30 days from now; zero or a negative
            // value leaves the statements without a validity date.
            if (campaign.Validity > 0)
            {
                validity = DateTime.Now.AddDays(campaign.Validity).Date;
            }

            foreach (var item in orderItems)
            {
                // Verificar se item ainda nao foi pontuado
                var eligible = await IsItemEligible(item.Id);
                if (!eligible) continue;

                // Quantity is only tested for being positive; it does not multiply the cashback
                // value.
                var hasQuantity = (item.Quantity ?? 0) > 0;

                // Deve incluir complementos? (aplica complementos se CheckComplements = 'S')
                var shouldIncludeComplements = campaign.CheckComplements == 'S'
                    && GetItemTotalWithComplements(item) > 0;

                // With CheckComplements 'S', an item with no quantity still earns when its item
                // value plus complement value is positive. Example: ItemValue 20 and
                // ComplementValue 5 give 25; a null operand makes the sum null, and the price
                // becomes 0.
                if (hasQuantity || shouldIncludeComplements)
                {
                    // Calcular cashback: preco x (porcentagem cashback / 100)
                    var itemPriceToUse = campaign.CheckComplements == 'S'
                        ? GetItemTotalWithComplements(item)
                        : item.ItemValue ?? 0;
                    // Math.Round on a decimal uses banker's rounding by default, so 0.125 becomes
                    // 0.12.
                    var cashbackValue = Math.Round(itemPriceToUse * (campaign.PurchasePoints / 100), 2);

                    // Unlike CreatePointsStatement, this method does not call SaveChangesAsync
                    // itself.
                    await CreateCashbackStatement(campaignContact, item, currentBalance, cashbackValue, campaign, validity);

                    summary.TotalEarned += cashbackValue;
                    currentBalance += cashbackValue;
                }
            }

            // Atualizar saldo do CampaignContact
            campaignContact.CurrentBalance = currentBalance;
            if (campaignContact.CurrentBalance > 0)
            {
                campaignContact.UpdateDate = DateTime.Now;
            }
            await _loyaltyRepository.UpdateCampaignContactAsync(campaignContact);

            summary.Success = true;
            summary.FinalBalance = currentBalance;

            return summary.TotalEarned > 0 ? summary : null;
        }

        /// <summary>
        /// Obtem ou cria o CampaignContact para a campanha e cliente
        /// </summary>
        private async Task<CampaignContact> GetOrCreateCampaignContact(int campaignId, int contactId)
        {
            var campaignContact = await _loyaltyRepository.GetCampaignContactAsync(campaignId, contactId);

            if (campaignContact == null)
            {
                // A new contact starts at balance 0 with no statements, so
                // ValidateBalanceConsistency returns 0 for it.
                campaignContact = new CampaignContact
                {
                    CampaignId = campaignId,
                    ContactId = contactId,
                    CurrentBalance = 0,
                    InsertDate = DateTime.Now
                };
                await _loyaltyRepository.CreateCampaignContactAsync(campaignContact);
                // Saved at once, before any statement uses campaignContact.Id.
                await _unitOfWork.SaveChangesAsync();
            }

            return campaignContact;
        }

        /// <summary>
        /// Valida consistencia de saldo do CampaignContact
        /// </summary>
        private async Task<decimal> ValidateBalanceConsistency(CampaignContact campaignContact)
        {
            var statements = await _loyaltyRepository.GetCampaignStatementsAsync(campaignContact.Id);

            if (statements.Count > 0)
            {
                // The last statement is the one with the highest Id, not the one with the latest
                // InsertDate.
                var lastStatement = statements.OrderBy(s => s.Id).Last();
                var balance = lastStatement.FinalBalance;

                // Se inconsistencia entre saldo do cadastro e ultimo CampaignStatement, interrompe o processo
                if (balance != campaignContact.CurrentBalance)
                {
                    // Example: a stored balance of 80 while the last statement ends at 75 throws
                    // this error; ProcessLoyaltyPoints then rolls back and rethrows it.
                    throw new InvalidOperationException("Saldo inconsistente. Contate o suporte.");
                }

                return balance;
            }

            // With no statements, the stored CurrentBalance is not compared, and credits restart
            // from 0.
            return 0;
        }

        /// <summary>
        /// Busca itens elegíveis do pedido (não deletados e não cancelados)
        /// </summary>
        private async Task<List<OrderItem>> GetEligibleOrderItems(int orderId)
        {
            var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);

            // Deleted items and service-type items never earn, in either path.
            return orderItems
                .Where(item => item.DeleteDate == null
                    && item.OrderItemTypeId != (int)OrderItemTypes.Service)
                .ToList();
        }

        /// <summary>
        /// Verifica se um item ainda é elegível para pontuação
        /// </summary>
        private async Task<bool> IsItemEligible(int itemId)
        {
            // True when no statement references the item yet.
            return !await _loyaltyRepository.HasItemInStatementsAsync(itemId);
        }

        /// <summary>
        /// Cria statement para venda de pontos/carimbos
        /// </summary>
        private async Task CreatePointsStatement(
            CampaignContact campaignContact,
            OrderItem item,
            decimal previousBalance,
            decimal points,
            Campaign campaign)
        {
            // The plural word is used only above 1, so 0 and 1 use the singular; 2 uses the
            // plural.
            var currencyPlural = points > 1 ? campaign.CurrencyPlural : campaign.CurrencySingular;
            var observation = $"Ganhou {points} {currencyPlural} pela compra de {item.Quantity} {item.ProductName} [Pedido {item.OrderId}]";

            // DebitValue stays null because a sale only credits the balance.
            var statement = new CampaignStatement
            {
                CampaignContactId = campaignContact.Id,
                OrderItemId = item.Id,
                PreviousBalance = previousBalance,
                CreditValue = points,
                DebitValue = null,
                FinalBalance = previousBalance + points,
                Observation = observation,
                InsertDate = DateTime.Now
            };

            await _loyaltyRepository.CreateCampaignStatementAsync(statement);
            // Each points statement is saved as soon as it is written.
            await _unitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Cria statement para venda de cashback
        /// </summary>
        private async Task CreateCashbackStatement(
            CampaignContact campaignContact,
            OrderItem item,
            decimal previousBalance,
            decimal cashbackValue,
            Campaign campaign,
            DateTime? validity)
        {
            // Formatar observacao com complemento
            var complementText = campaign.CheckComplements == 'S' ? " +Compl." : "";
            // F2 always shows two decimal places in the text; the complement marker is added only
            // when CheckComplements is 'S'.
            var observation = $"Ganhou {campaign.PurchasePoints}% de Cashback ({cashbackValue:F2}) pela compra de {item.Quantity} {item.ProductName}{complementText} [Pedido {item.OrderId}]";

            var statement = new CampaignStatement
            {
                CampaignContactId = campaignContact.Id,
                OrderItemId = item.Id,
                PreviousBalance = previousBalance,
                CreditValue = cashbackValue,
                DebitValue = null,
                FinalBalance = previousBalance + cashbackValue,
                Observation = observation,
                ValidityDate = validity,
                InsertDate = DateTime.Now
            };

            await _loyaltyRepository.CreateCampaignStatementAsync(statement);
        }

        /// <summary>
        /// Calcula total do item + complementos
        /// </summary>
        private static decimal GetItemTotalWithComplements(OrderItem item)
        {
            // Preco do item + preco dos complementos (campo na propria OrderItem)
            return (item.ItemValue + item.ComplementValue) ?? 0;
        }

        /// <summary>
        /// Mapeia Campaign para CampaignResult
        /// </summary>
        private static CampaignResult MapCampaignData(Campaign campaign)
        {
            // Copies only the fields that the formatters and MapToPointingSummary read.
            return new CampaignResult
            {
                Name = campaign.Name,
                Type = campaign.Type,
                CurrencyPlural = campaign.CurrencyPlural,
                CurrencySingular = campaign.CurrencySingular
            };
        }

        /// <summary>
        /// Mapeia LoyaltyOrderSummaryResult para LoyaltyPointingSummaryResult
        /// </summary>
        private static LoyaltyPointingSummaryResult MapToPointingSummary(LoyaltyOrderSummaryResult summary)
        {
            // The campaign name falls back to an empty string when the summary has no campaign.
            return new LoyaltyPointingSummaryResult
            {
                CampaignName = summary.Campaign?.Name ?? string.Empty,
                TotalEarnedDescription = FormatEarnedDescription(summary),
                FinalBalanceDescription = FormatBalanceDescription(summary)
            };
        }

        /// <summary>
        /// Formata descricao de pontos/cashback ganho
        /// </summary>
        private static string FormatEarnedDescription(LoyaltyOrderSummaryResult summary)
        {
            // Cashback totals are shown as money in the current culture's currency format; other
            // types show whole counts.
            if (summary.Campaign?.Type == "Cashback")
            {
                return summary.TotalEarned.ToString("C");
            }

            var currencyPlural = summary.TotalEarned > 1
                ? summary.Campaign?.CurrencyPlural
                : summary.Campaign?.CurrencySingular;
            // N0 drops the decimals and adds group separators for the culture, so 1500 becomes
            // 1,500 under en-US.
            return $"{summary.TotalEarned:N0} {currencyPlural}";
        }

        /// <summary>
        /// Formata descricao de saldo final
        /// </summary>
        private static string FormatBalanceDescription(LoyaltyOrderSummaryResult summary)
        {
            if (summary.Campaign?.Type == "Cashback")
            {
                return summary.FinalBalance.ToString("C");
            }

            // A zero or negative balance that is not cashback is shown as a plain 0 with no
            // currency word.
            if (summary.FinalBalance > 0)
            {
                var currencyPlural = summary.FinalBalance > 1
                    ? summary.Campaign?.CurrencyPlural
                    : summary.Campaign?.CurrencySingular;
                return $"{summary.FinalBalance:N0} {currencyPlural}";
            }

            return "0";
        }

        /// <summary>
        /// Verifica se cliente possui pontos suficientes para resgate
        /// </summary>
        public async Task<bool> VerifyPointsForRedemption(int contactId)
        {
            // Only points and stamps campaigns are checked.
            var campaigns = await GetActiveCampaigns(LoyaltyCampaignType.PointsStamps);

            foreach (var campaign in campaigns)
            {
                var campaignContact = await _loyaltyRepository.GetCampaignContactAsync(campaign.Id, contactId);
                if (campaignContact == null) continue;

                // Returns true at the first campaign whose balance reaches ExchangePoints, with an
                // equal balance counting; campaigns where the client has no contact row are
                // skipped.
                if (campaignContact.CurrentBalance >= campaign.ExchangePoints)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Obtem saldo de cashback do cliente
        /// </summary>
        public async Task<decimal> GetCashbackBalance(int contactId)
        {
            var campaigns = await GetActiveCampaigns(LoyaltyCampaignType.Cashback);
            // Sums the stored CurrentBalance values across active cashback campaigns without
            // reading statement validity dates; a client with no contact rows gets 0.
            decimal totalBalance = 0;

            foreach (var campaign in campaigns)
            {
                var campaignContact = await _loyaltyRepository.GetCampaignContactAsync(campaign.Id, contactId);
                if (campaignContact != null)
                {
                    totalBalance += campaignContact.CurrentBalance;
                }
            }

            return totalBalance;
        }
    }
}

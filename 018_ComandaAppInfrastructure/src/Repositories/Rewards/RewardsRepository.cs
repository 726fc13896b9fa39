/*
 * Reads reward campaigns, the contacts enrolled in them and their statement entries through
 * ConsumerDbContext, and stages new or changed contacts and statements. Most queries skip rows
 * whose DeleteDate is set; HasItemInStatementsAsync and GetCampaignPurchaseItemsAsync apply no
 * such filter. The Create and Update methods only register changes with the context's change
 * tracker. Nothing is written until SaveChanges runs on that same context, so several staged
 * changes can be saved together.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Rewards;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Rewards
{
    public class RewardsRepository : IReadOnlyRewardsRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public RewardsRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// An empty campaignTypes array matches nothing and yields an empty list. Results are
        /// tracked by the context and include their PurchaseItems.
        /// </summary>
        public async Task<List<Campaign>> GetActiveCampaignsAsync(string[] campaignTypes)
        {
            return await _dbContext.Campaigns
                .Where(c => c.DeleteDate == null && c.Status == "Ativa" && campaignTypes.Contains(c.Type))
                .Include(c => c.PurchaseItems)
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when the contact is not enrolled in the campaign or the enrolment is
        /// soft-deleted.
        /// </summary>
        public async Task<CampaignContact?> GetCampaignContactAsync(int campaignId, int contactId)
        {
            return await _dbContext.Set<CampaignContact>()
                .FirstOrDefaultAsync(cc => cc.CampaignId == campaignId && cc.ContactId == contactId && cc.DeleteDate == null);
        }

        public async Task<List<CampaignStatement>> GetCampaignStatementsAsync(int campaignContactId)
        {
            return await _dbContext.Set<CampaignStatement>()
                .Where(cs => cs.CampaignContactId == campaignContactId && cs.DeleteDate == null)
                .OrderBy(cs => cs.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Unlike the other statement queries, this has no DeleteDate filter, so a soft-deleted
        /// statement still counts.
        /// </summary>
        public async Task<bool> HasItemInStatementsAsync(int orderItemId)
        {
            return await _dbContext.Set<CampaignStatement>()
                .AnyAsync(cs => cs.OrderItemId == orderItemId);
        }

        /// <summary>
        /// True only for a positive DebitValue on an undeleted statement whose campaign Type is
        /// "Cashback". Credits and other campaign types are ignored.
        /// </summary>
        public async Task<bool> HasCashbackUsedInOrderAsync(int orderId)
        {
            return await _dbContext.Set<CampaignStatement>()
                .AnyAsync(cs => cs.OrderId == orderId && cs.DebitValue > 0 && cs.DeleteDate == null 
                    && cs.CampaignContact.Campaign.Type == "Cashback");
        }

        public async Task<List<CampaignPurchaseItem>> GetCampaignPurchaseItemsAsync(int campaignId)
        {
            return await _dbContext.CampaignPurchaseItems
                .Where(cpi => cpi.CampaignId == campaignId)
                .ToListAsync();
        }

        public async Task CreateCampaignContactAsync(CampaignContact campaignContact)
        {
            await _dbContext.Set<CampaignContact>().AddAsync(campaignContact);
        }

        public async Task CreateCampaignStatementAsync(CampaignStatement statement)
        {
            await _dbContext.Set<CampaignStatement>().AddAsync(statement);
        }

        /// <summary>
        /// Update marks the entity and the graph reachable from it as modified. Nothing is written
        /// here, so the returned task is already complete.
        /// </summary>
        public Task UpdateCampaignContactAsync(CampaignContact campaignContact)
        {
            _dbContext.Set<CampaignContact>().Update(campaignContact);
            return Task.CompletedTask;
        }
    }
}

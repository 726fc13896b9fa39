/*
 * Loyalty campaign storage: active campaigns by type strings, a contact's enrolment per campaign,
 * its statement lines, and each campaign's purchase items.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Loyalty;

public interface IReadOnlyLoyaltyRepository
{
    Task<List<Campaign>> GetActiveCampaignsAsync(string[] campaignTypes);
    Task<CampaignContact?> GetCampaignContactAsync(int campaignId, int contactId);
    Task<CampaignContact?> GetCampaignContactByIdAsync(int contactId);
    Task<List<CampaignStatement>> GetCampaignStatementsAsync(int campaignContactId);
    /// <summary>
    /// Checks whether an order item already appears in any campaign statement.
    /// </summary>
    Task<bool> HasItemInStatementsAsync(int orderItemId);
    Task<List<CampaignPurchaseItem>> GetCampaignPurchaseItemsAsync(int campaignId);
    /// <summary>
    /// These three members create and update records rather than read them.
    /// </summary>
    Task CreateCampaignContactAsync(CampaignContact campaignContact);
    Task CreateCampaignStatementAsync(CampaignStatement statement);
    Task UpdateCampaignContactAsync(CampaignContact campaignContact);
}

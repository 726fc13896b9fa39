using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Rewards;

/// <summary>
/// Despite its name, this repository also creates and updates campaign contacts and statements.
/// </summary>
public interface IReadOnlyRewardsRepository
{
    /// <summary>
    /// Buscar campanhas ativas (SITUACAO='Ativa') por tipo de evento.
    /// </summary>
    Task<List<Campaign>> GetActiveCampaignsAsync(string[] campaignTypes);

    /// <summary>
    /// Buscar o CampaignContact de um contato em uma campanha.
    /// </summary>
    Task<CampaignContact> GetCampaignContactAsync(int campaignId, int contactId);

    /// <summary>
    /// Buscar os CampaignStatements de um CampaignContact.
    /// </summary>
    Task<List<CampaignStatement>> GetCampaignStatementsAsync(int campaignContactId);

    /// <summary>
    /// Verificar se um OrderItem já foi bonificado (já está em campanha).
    /// </summary>
    Task<bool> HasItemInStatementsAsync(int orderItemId);

    /// <summary>
    /// Verificar se cashback já foi usado para uma comanda específica.
    /// </summary>
    Task<bool> HasCashbackUsedInOrderAsync(int orderId);

    /// <summary>
    /// Buscar itens de campanha (mínimo de compra) de uma campanha.
    /// </summary>
    Task<List<CampaignPurchaseItem>> GetCampaignPurchaseItemsAsync(int campaignId);

    /// <summary>
    /// Criar um CampaignContact (vinculação núcleo).
    /// </summary>
    Task CreateCampaignContactAsync(CampaignContact campaignContact);

    /// <summary>
    /// Criar um CampaignStatement (registro de pontos/carimbos/cashback).
    /// </summary>
    Task CreateCampaignStatementAsync(CampaignStatement statement);

    /// <summary>
    /// Atualizar um CampaignContact (saldo).
    /// </summary>
    Task UpdateCampaignContactAsync(CampaignContact campaignContact);
}

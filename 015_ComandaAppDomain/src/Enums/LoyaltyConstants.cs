/*
 * Holds the literal values for the active campaign status and for the Points, Stamps and Cashback
 * campaign types.
 */
namespace ComandaApp.Domain.Enums;

public class LoyaltyConstants
{
    public const string CampaignActive = "Ativa";
    public const string CampaignTypePoints = "Pontos";
    public const string CampaignTypeStamps = "Carimbos";
    public const string CampaignTypeCashback = "Cashback";
}

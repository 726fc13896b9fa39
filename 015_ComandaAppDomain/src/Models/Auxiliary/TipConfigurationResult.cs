/*
 * Holds tip settings: an on/off flag, two optional product references and a decimal percentage
 * limit.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class TipConfigurationResult
{
    public bool Active { get; set; }
    public int? TipProductId { get; set; }
    public int? ExcessTipProductCode { get; set; }
    public decimal TipPercentageLimit { get; set; }
}

/*
 * Holds the two decimal tip amounts, ValorNormal and ValorExcedente.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class TipCalculationResult
{
    public decimal ValorNormal { get; set; }
    public decimal ValorExcedente { get; set; }
}

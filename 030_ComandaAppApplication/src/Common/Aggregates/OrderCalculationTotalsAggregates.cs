namespace ComandaApp.Application.Common.Aggregates;

/// <summary>
/// Totals kept separately so that service and discount bases can differ from the item total.
/// </summary>
public class OrderCalculationTotalsAggregates
{
    public decimal ValueTotalItens { get; set; }

    /// <summary>
    /// Valor base para cálculo do serviço (taxa de serviço)
    /// </summary>
    public decimal ValueBaseCalculationService { get; set; }

    /// <summary>
    /// Valor base para cálculo do desconto (taxa de desconto)
    /// </summary>
    public decimal ValueBaseCalculationDiscount { get; set; }

    /// <summary>
    /// Valor total dos itens isentos na comanda
    /// </summary>
    public decimal ValueTotalIcmsExemption { get; set; }
}

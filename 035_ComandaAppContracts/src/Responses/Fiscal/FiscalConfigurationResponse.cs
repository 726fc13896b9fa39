/*
 * Reports fiscal settings: on/off flags, document model, tax regime, state and environment as
 * strings, plus an optional calculation method and start date.
 */
namespace ComandaApp.Contracts.Responses.Fiscal;

public class FiscalConfigurationResponse
{
    public bool Active { get; set; }
    public bool SaveDocument { get; set; }
    public string FiscalDocumentModel { get; set; } = string.Empty;
    public string TaxRegime { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string Environment { get; set; } = string.Empty;
    public string? IcmsExemptionCalculationMethod { get; set; }
    public DateTime? InitialUseDate { get; set; }
    public bool IssueNfeViaComponent { get; set; }
}

/*
 * Carries fiscal configuration as a plain settings bag with no logic: an active flag, state,
 * document model, tax regime, environment and related options, with State starting empty.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Aggregates;

public class FiscalConfigurationAggregates
{
    public bool Active { get; set; }
    public string State { get; set; } = string.Empty;
    public FiscalDocumentModels FiscalDocumentModel { get; set; }
    public TaxRegimes TaxRegime { get; set; }
    public bool SaveDocument { get; set; }
    public string? IcmsExemptionCalculationMethod { get; set; }
    public DateTime? InitialUseDate { get; set; }
    public EnvironmentTypes Environment { get; set; }
    public bool IssueNfeViaComponent { get; set; }
}

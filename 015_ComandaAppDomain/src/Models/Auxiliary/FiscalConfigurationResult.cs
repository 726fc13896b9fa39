/*
 * Gathers fiscal-document settings into one object: activation flags, state, document model, tax
 * regime, environment and an optional first-use date. IcmsExemptionCalculationMethod has no
 * initializer, so it stays null until it is set, unlike State.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Auxiliary;

public class FiscalConfigurationResult
{
    public bool Active { get; set; }
    public bool NFeActive { get; set; }
    public string State { get; set; } = string.Empty;
    public FiscalDocumentModels FiscalDocumentModel { get; set; }
    public TaxRegimes TaxRegime { get; set; }
    public bool SaveDocument { get; set; }
    public string IcmsExemptionCalculationMethod { get; set; }
    public DateTime? InitialUseDate { get; set; }
    public EnvironmentTypes Environment { get; set; }
    public bool IssueNfeViaComponent { get; set; }
}

/*
 * Builds the fiscal configuration response from the aggregate. The document model, tax regime and
 * environment are turned into text with ToString, and every other field is copied as it is without
 * checks or defaults.
 */
using ComandaApp.Contracts.Responses.Fiscal;
using ComandaApp.Domain.Models.Aggregates;

namespace ComandaApp.Application.Mapper.Responses;

public static class FiscalMapper
{
    public static FiscalConfigurationResponse ToResponse(this FiscalConfigurationAggregates dto)
    {
        return new FiscalConfigurationResponse
        {
            Active = dto.Active,
            FiscalDocumentModel = dto.FiscalDocumentModel.ToString(),
            TaxRegime = dto.TaxRegime.ToString(),
            State = dto.State,
            SaveDocument = dto.SaveDocument,
            IcmsExemptionCalculationMethod = dto.IcmsExemptionCalculationMethod,
            InitialUseDate = dto.InitialUseDate,
            Environment = dto.Environment.ToString(),
            IssueNfeViaComponent = dto.IssueNfeViaComponent
        };
    }
}

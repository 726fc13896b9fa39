/*
 * XML operations: open, query, export or cancellation. Abre is the default zero value.
 */
namespace Consumer.Services.Fiscal
{
    public enum TiposOperacaoXml
    {
        Abre,
        Consulta,
        Exporta,
        Cancelamento
    }
}

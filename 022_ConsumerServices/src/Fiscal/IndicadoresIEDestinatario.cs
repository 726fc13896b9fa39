/*
 * Recipient state-registration indicator stored as short, with explicit values 1, 2 and 9 and gaps
 * between them.
 */
using System.ComponentModel;

namespace Consumer.Services.Fiscal
{
    public enum IndicadoresIEDestinatario: short
    {
        [Description("Contribuinte")] Contribuinte = 1,
        [Description("Contribuinte isento de Inscrição")] ContribuinteIsento = 2,
        [Description("Não Contribuinte")] NaoContribuinte = 9
    }
}

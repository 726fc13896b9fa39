/*
 * Settable fiscal-note configuration: general and NF-e active flags, an optional fiscal document
 * model, and a state code.
 */
using CALVONO.Common;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Config
{
    public interface IConfigNF
    {
        bool Ativo { get; set; }
        bool NFeAtivo { get; set; }
        ModelosDocumentoFiscal? ModeloDocumentoFiscal { get; set; }
        string UF { get; set; }

    }
}

/*
 * Carries the Conteudotx2 text and options for issuing an NFC-e, with contingency allowed by
 * default and an optional two-string confirmation callback.
 */
using System;

namespace CYSAREX.Componente.Fiscal
{
    public class ParamEmissaoNFCe
    {
        public string Conteudotx2 { get; set; }

        public bool PermitirContingencia { get; set; } = true;

        public bool ReenvioNF { get; set; }

        public Func<string, string, bool> ConfirmarContingencia { get; set; }
    }
}

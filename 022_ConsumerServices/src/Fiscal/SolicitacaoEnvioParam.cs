/*
 * Groups what a send request needs: two parameter objects, the emission content, the document
 * model, a ConfirmarContingencia callback taking two strings and returning bool, and a batch flag.
 */
using System;
using CYSAREX.Componente.Fiscal;
using MelvoLix;
using MelvoLix.NFe;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal
{
    public class SolicitacaoEnvioParam
    {
        public ParametroServicoComponenteNFCe ParamSrvCompoTS { get; set; }
        public ParametroServicoNeverStop ParamServicoNS { get; set; }
        public ConteudoEmissao Conteudo { get; set; }
        public ModelosDocumentoFiscal ModeloDocFiscal { get; set; }
        public Func<string, string, bool> ConfirmarContingencia { get; set; }
        public bool EmissaoEmLote { get; set; }
    }
}

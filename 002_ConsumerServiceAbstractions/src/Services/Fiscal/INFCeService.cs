/*
 * Declares NFC-e consolidation operations: searching notes to consolidate with
 * PesquisaConsolidacaoOpcoes, listing notes whose XML is expected within a DateTime Intervalo,
 * consolidating a file at a path under a long code, and removing consolidation.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using CALVONO.Common;
using System;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    /// <summary>
    /// Serviço com funcionalidades exclusivas da NFC-e
    /// </summary>
    public interface INFCeService
    {
        ListResponse<NFInfoConsolidacao> PesquisarNotasConsolidar(PesquisaConsolidacaoOpcoes opcoes);
        ListResponse<NFInfoValidacaoXml> ListarComXmlEsperadoPorPeriodo(Intervalo<DateTime> periodo);

        IExecutionResponse ConsolidarArquivo(long codigo, string caminho);
        IExecutionResponse RemoverConsolidacao();
    }
}

/*
 * Declares fiscal note calls: a search returning consolidation candidates, a listing filtered by a
 * DateTime interval, a file consolidation for a long code and path, and a removal call.
 */
namespace Consumer.ServiceAbstractions.Services.Fiscal
{

	using CommonObjects.Responses;
	using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;

	using CALVONO.Common;

	using System;

	public interface INFeService
	{
		ListResponse<NFInfoConsolidacao> PesquisarNotasConsolidar(PesquisaConsolidacaoOpcoes opcoes);

		ListResponse<NFInfoValidacaoXml> ListarComXmlEsperadoPorPeriodo(Intervalo<DateTime> periodo);

		IExecutionResponse ConsolidarArquivo(long codigo, string caminho);

		IExecutionResponse RemoverConsolidacao();
	}

}

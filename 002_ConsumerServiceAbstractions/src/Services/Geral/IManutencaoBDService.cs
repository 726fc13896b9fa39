/*
 * Declares calls that record and read back HistoricoBackupDto entries, report an execution and
 * return execution info; the lookup of the last valid entry is filtered by a System.Version.
 */
using Consumer.CommonObjects.Responses;

using Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels;

using System;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IManutencaoBDService
	{
		SingleResponse<int?> InserirHistorico(NovoHistoricoBackupDto dto);

		SingleResponse<HistoricoBackupDto> SelecionarUltimoHistorico();

		SingleResponse<HistoricoBackupDto> SelecionarUltimoHistoricoValido(Version versao);

		IExecutionResponse ReportarExecucaoBackup(ExecucaoBackupParam param);

		SingleResponse<InfoExecucaoDto> ObterInfoExecucao();
	}

}

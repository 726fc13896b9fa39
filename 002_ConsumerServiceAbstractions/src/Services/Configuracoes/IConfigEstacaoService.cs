/*
 * Declares storage of per-station settings addressed by station code, group and parameter name,
 * with overloads that take either a ParametroEstacao or the three parts separately.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
	public interface IConfigEstacaoService
	{
		IExecutionResponse Salvar(ParametroEstacao param, string valor);
		IExecutionResponse Salvar(short codEstacao, string grupo, string parametro, string valor);
		/// <summary>
		/// Saves several parameters of one group in a single call, each key-value pair being one
		/// parameter of that group.
		/// </summary>
		IExecutionResponse Salvar(short codEstacao, string grupo, List<KeyValuePair<string, string>> valores);
		SingleResponse<string> Selecionar(ParametroEstacao param);
		SingleResponse<string> Selecionar(short codEstacao, string grupo, string parametro);
		IExecutionResponse Excluir(ParametroEstacao param);
		ListResponse<ParametroEstacaoValor> SelecionarParametros(string grupo, string parametro);
		/// <summary>
		/// These return typed config objects for one station rather than raw strings.
		/// </summary>
		SingleResponse<RenderizacaoEstacaoConfig> SelecionarRenderizacao(short codEstacao);
		SingleResponse<MonitorPixEstacaoConfig> SelecionarMonitorPix(short codEstacao);
	}
}

/*
 * Describes a per-station parameter key made of station code, group and parameter name.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
	public interface IParametroEstacao
	{
		short CodigoEstacao { get; set; }
		string Grupo { get; set; }
		string Parametro { get; set; }
	}
}

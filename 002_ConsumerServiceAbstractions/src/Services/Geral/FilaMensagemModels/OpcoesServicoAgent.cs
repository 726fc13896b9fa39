/*
 * Enum of four agent options, valued 0 to 3 in declaration order.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{

	public enum OpcoesServicoAgent
	{
		Monitoramento,

		Impressao,

		ProcessamentoMobile,

		SincronizacaoConnect,
	}

}

/*
 * Six states with no explicit values, numbered from zero in declaration order.
 */
namespace Consumer.Utils.WindowsDesktop.Pedidos
{
	public enum SituacaoRecargaPendente
	{
		AindaEmOperacao,
		SemPendente,
		Executar,
		DescartadaTelaEncerrada,
		DescartadaPedidoTrocado,
		CobertaPorRecargaCompleta
	}
}

namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
	/// <summary>
	/// opções que podem ser informadas nas fila de mudanças de pedidos que acontecem no calculo de documento
	/// </summary>
	public enum TiposMudancaPedidoFila
	{
		/// <summary>
		/// Processamento na alteração do status do pedido
		/// </summary>
		Status,
		/// <summary>
		/// Processamento na finalização do pedido
		/// </summary>
		Finalizacao,
		/// <summary>
		/// Processamento no cancelamento do pedido
		/// </summary>
		Cancelamento,
	}

}

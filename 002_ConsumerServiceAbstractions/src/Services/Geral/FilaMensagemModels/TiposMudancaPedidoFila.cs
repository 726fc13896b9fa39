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
		/// <summary>
		/// Sincronizacao do pedido online
		/// </summary>
		PedidoSincronizacao,
		/// <summary>
		/// Todas as mudancas do pedido
		/// </summary>
		ALL,

		// Other name the callers use for the same value.
		Finalizado = Finalizacao,
	}

}

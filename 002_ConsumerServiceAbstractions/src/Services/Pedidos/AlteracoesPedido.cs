using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	/// <summary>
	/// Kind of change applied to an order, used to decide which recalculation to run.
	/// </summary>
	public enum AlteracoesPedido
	{
		/// <summary>Outras alterações</summary>
		Outros,

		/// <summary>Criação do pedido</summary>
		Criacao,

		/// <summary>Fechamento do pedido</summary>
		Fechamento,

		/// <summary>Finalização do pedido</summary>
		Finalizacao,

		/// <summary>
		/// Alteração de colaborador (Garçom/Vendedor) no pedido de Balcao/Venda
		/// ou Entregador no pedido de Delivery
		/// </summary>
		Colaborador,

		/// <summary>
		/// Alteração do cliente ou da entrega no pedido, em Delivery implica na troca do endereço
		/// onde deve ser feito o cálculo da Taxa de Entrega
		/// </summary>
		Cliente,

		/// <summary>
		/// Inserção, edição ou remoção de itens, sendo que as alterações de valor total feitas pelos
		/// extras não são processadas aqui por serem tratados em motores diferentes.
		/// </summary>
		Itens,

		/// <summary>
		/// Alteração do valor total do pedido.
		/// Caso seja afetado pelo <see cref="Itens"/> não deve fazer a verificação pois o cálculo já foi
		/// feito no outro motor por conta da necessidade de calcular apenas o último rateio e o Desconto (se for o caso).
		/// </summary>
		ValorTotal,

		/// <summary>
		/// Desvincular o pedido ou a entidade-mãe, ou seja, remover o pedido é tratado a partir
		/// do cálculo sem pedido.
		/// </summary>
		Exclusao,

		/// <summary>
		/// Mudanças de status do Pedido que estão dentro da lista AllStatusOptions mas que não 
		/// são parte de StatusListOptions.
		/// </summary>
		Status,

		/// <summary>
		/// Mudanças de status do Pedido que estão na lista StatusListOptions.
		/// </summary>
		StatusLista,

		/// <summary>
		/// Recarga completa do pedido: junta alterações de origens diferentes.
		/// </summary>
		Todos,
		// Other names the order services use for the same stored values.
		ItensDoPedido = Itens,
		FECHAMENTO = Fechamento,
		NovoPedido = Criacao,
		Excluir = Exclusao,
		// Item, reopening, cancelling and value changes as the sale hub names them.
		ITEM_ADICIONAR = Itens,
		ItemAdicionadoExistente = Itens,
		ITENSIMPRESSOS = Itens,
		Remocao = Itens,
		REABERTURA = Status,
		Canceled = Exclusao,
		DataOrAmount = ValorTotal,
		DadosPedidoAlterado = Outros
	}

}

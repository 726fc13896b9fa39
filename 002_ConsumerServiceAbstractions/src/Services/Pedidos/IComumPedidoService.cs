using Consumer.CommonObjects.Responses;

using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	/// <summary>
	/// Keeps send, print, processing and CRM queues in step with order changes; each call returns
	/// errors instead of throwing.
	/// </summary>
	public interface IComumPedidoService
	{
		/// <summary>
		/// Ajusta os dados na fila de envios para a versão mais atual do pedido, adicionando
		/// todos os destinatários necessários.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaEnvio(int codPedido);

		/// <summary>
		/// Ajusta os dados na fila de envios para o entregador atualizado.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <param name="codColaborador">
		/// Código do colaborador da mensagem a ser atualizada
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaEntregador(int codPedido, int codColaborador);

		/// <summary>
		/// Ajusta os dados na fila de envios utilizando o código do colaborador atual do pedido.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaEnvioComEntregadorAtual(int codPedido);

		/// <summary>
		/// Ajusta os dados na fila de envios para o calculo do documento com o status informado,
		/// adicionando todos os destinatários necessários, levando em conta que estão mudando
		/// os status do envio para status informado.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <param name="status">
		/// Status do pedido a ser atualizado
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaStatus(int codPedido, string status);

		/// <summary>
		/// Ajusta os dados na fila de envios para a versão atualizada do pedido, adicionando
		/// todos os destinatários necessários, levando em conta que estão mudando
		/// o status do pedido para concluído (usado na finalização do Delivery).
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaFinalizacao(int codPedido);

		/// <summary>
		/// Ajusta os dados na fila de envios para a versão atualizada do pedido, adicionando
		/// todos os destinatários necessários, levando em conta que estão cancelando
		/// o pedido.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser atualizado
		/// </param>
		/// <param name="motivo">
		/// Motivo do cancelamento do pedido.
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse GerenciarFilaCancelamentoPedido(int codPedido, string motivo);

		/// <summary>
		/// Cria uma notificação para o pedido informado com os parâmetros informados.
		/// </summary>
		/// <param name="codPedido">
		/// Código do pedido a ser utilizado na criação da mensagem de impressão
		/// </param>
		/// <param name="param">
		/// Parâmetros extras para a mensagem criada
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse CriarMensagemNotificacao(
			int codPedido,
			MensagemNotificacaoParam param
		);

		/// <summary>
		/// Cria uma notificação que será processada pelo serviço de processamento.
		/// </summary>
		/// <param name="info">
		/// Informações dos pedidos que serão processados pelo servidor no momento 
		/// da mudança de status ou finalização do pedido.
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse CriarMensagemProcessamento(ProcessamentoPedidoInfo info);

		/// <summary>
		/// Cria uma notificação que será processada pelo serviço de impressão. Lembrando que
		/// se deve setar os códigos antes de chamar esse metodo.
		/// </summary>
		/// <param name="info">
		/// Informações dos pedidos que serão impressos.
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse CriarMensagemImpressao(ImpressaoPedidoInfo info);

		/// <summary>
		/// Cria uma notificação que será processada pelo serviço de CRM. Lembrando que
		/// se deve setar os códigos antes de chamar esse metodo.
		/// </summary>
		/// <param name="codPedido">
		/// Código dp pedido que deve ser processado no serviço do CRM
		/// </param>
		/// <returns>
		/// Retorna um <see cref="IExecutionResponse"/> que indica se a operação foi bem 
		/// sucedida ou retorna uma ou mais mensagens de erro caso contrário.
		/// </returns>
		IExecutionResponse CriarMensagemNovoPedidoCrm(int codPedido);
	}

}

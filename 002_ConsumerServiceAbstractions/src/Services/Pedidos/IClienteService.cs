/*
 * Contract over records keyed by int codCliente. It has lookups by parameter object, phone,
 * document, order code and WhatsApp id, field-by-field updates, and a geolocation listing and
 * update, the update being keyed by a separate int codEndereco.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.Cliente;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;

using Consumer.CommonObjects.Responses;

using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	public interface IClienteService
	{
		ListResponse<ClienteModel> Pesquisar(PesquisaClienteParam param);

		ListResponse<ClienteModel> ListarPorTelefone(string fone);

		SingleResponse<ClienteModel> SelecionarPrimeiro();

		SingleResponse<ClienteModel> Selecionar(int codCliente);

		SingleResponse<ClienteModel> SelecionarPorDocumento(string documento);

		SingleResponse<int?> SelecionarProximoCodigo(int codCliente);

		SingleResponse<ClienteModel> SelecionarPorPedido(int codPedido);

		SingleResponse<ClienteModel> SelecionarPorTelefone(string fone, bool completo);

		/// <summary>
		/// Overloads the one-argument ListarPorTelefone above; the completo flag is the only
		/// difference in signature.
		/// </summary>
		ListResponse<ClienteModel> ListarPorTelefone(string fone, bool completo);

		SingleResponse<ClienteModel> SelecionarPorWhatsAppId(string id);

		SingleResponse<ClienteTelefoneModel> SelecionarCelular(int codCliente);

		/// <summary>
		/// Returns a nullable int, so a null code is a possible result besides the response's own
		/// status.
		/// </summary>
		SingleResponse<int?> Salvar(ClienteDto dto);

		IExecutionResponse AtualizarNome(int codCliente, string nome);

		IExecutionResponse AtualizarWhatsAppId(int codCliente, string whatsAppId);

		IExecutionResponse AtualizarTelefone(int codCliente, string telefone);

		ListResponse<ClienteGeolocalizacaoModel> ListarSemGeolocalizacao(IEnumerable<int> codigosInclusos);

		/// <summary>
		/// Keyed by codEndereco rather than codCliente, unlike the other update calls here.
		/// </summary>
		IExecutionResponse AtualizarGeolocalizacao(int codEndereco, AtualizacaoGeolocalizacaoParam param);
	}

}

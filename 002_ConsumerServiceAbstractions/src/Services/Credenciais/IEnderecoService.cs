/*
 * Declares address operations for a contact: listing all, the principal or the additional
 * addresses, saving, choosing the principal and deleting, plus two checks about latitude and
 * longitude.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels;

namespace Consumer.ServiceAbstractions.Services.Credenciais
{
    public interface IEnderecoService
    {
        ListResponse<OpcaoEnderecoModel> ListarOpcaoEndereco(int codCliente);
        ListResponse<EnderecoInfo> Listar(int codContato);
        SingleResponse<EnderecoDto> Selecionar(int codEndereco);
        SingleResponse<EnderecoDto> SelecionarPrincipal(int codContato);
        SingleResponse<EnderecoInfo> SelecionarInfo(int codEndereco);
        ListResponse<EnderecoInfo> ListarAdicionais(int codContato);

        SingleResponse<int?> Salvar(EnderecoDto dto);
        /// <summary>
        /// Takes both the contact code and the address code, so the chosen address is named within
        /// that contact.
        /// </summary>
        SingleResponse<bool> DefinirPrincipal(int codContato, int codEndereco);
        SingleResponse<bool> PermiteAtualizarLatLon(EnderecoDto dto);
        SingleResponse<bool> ValidarRemocaoLatLon(EnderecoDto dto);
        SingleResponse<bool> Excluir(int codEndereco);
    }
}

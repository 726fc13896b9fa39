/*
 * Declares contact operations grouped for collaborators and delivery people, system users,
 * delivery clients and the client listing, together with saving a contact and deleting one by
 * code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using CALVONO.Common;
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Credenciais
{
    public interface IContatoService
    {
        SingleResponse<ContatoInfo> SelecionarInfo(int codContato);
        SingleResponse<ContatoDetalheModel> SelecionarDetalhe(int codContato);
        SingleResponse<int> Salvar(ContatoDto param);
        SingleResponse<ContatoInfo> SelecionarEntregador(int codContato);
        /// <summary>
        /// Returns int-string pairs suited to pick lists, optionally narrowed by a
        /// FuncoesColaborador value.
        /// </summary>
        ListResponse<KeyValuePair<int, string>> ListarColaboradoresChaveValor(FuncoesColaborador? funcao);
        SingleResponse<ContatoInfo> SelecionarPrimeiroPorTipo(string tipo);

        /// <summary>
        /// User lookups come in pairs, one by numeric user code and one by login string.
        /// </summary>
        SingleResponse<UsuarioViewModel> SelecionarUsuario(int codUsuario);
        SingleResponse<UsuarioViewModel> SelecionarUsuario(string login);
        SingleResponse<UsuarioInfoViewModel> SelecionarUsuarioInfo(int codUsuario);
        SingleResponse<UsuarioInfoViewModel> SelecionarUsuarioInfo(string login);
        ListResponse<UsuarioViewModel> ListarUsuarios();
        SingleResponse<int?> ContarUsuariosAtivos();
        SingleResponse<bool> VerificarEntregadorAtivo(int codContato);

        ListResponse<ClienteSearchView> ListarClientesDelivery(DateTime? dataRef);

        ListResponse<FiltroClienteItem> ListarFiltrosCliente();
        ListResponse<ClienteListagemItem> ListarClientes(ListagemClienteParam param);
        SingleResponse<int> ContarClientes(bool exibirExcluidos);
        /// <summary>
        /// These three return matching client codes and take a code to leave out, which lets the
        /// record being edited be excluded when checking whether another client already uses the
        /// same CPF/CNPJ, phone or email.
        /// </summary>
        ListResponse<int> ListarClientesPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar);
        ListResponse<int> ListarClientesPorTelefonePrincipal(string telefone, int codigoDesconsiderar);
        ListResponse<int> ListarClientesPorEmail(string email, int codigoDesconsiderar);

        IExecutionResponse Excluir(int codContato);
    }
}

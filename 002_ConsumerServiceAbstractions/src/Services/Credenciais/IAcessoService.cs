/*
 * Declares login, a per-user remember-password flag, and permission checks that can look the user
 * up either by user code or by login.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Credenciais.AcessoModels;
using CALVONO.Consumer.Data.Enumeradores;

namespace Consumer.ServiceAbstractions.Services.Credenciais
{
    public interface IAcessoService
    {
        SingleResponse<AutenticacaoInfo> Autenticar(string login, string senha);
        IExecutionResponse MemorizarSenha(int codUsuario, bool opcao);
        SingleResponse<bool> VerificarPermissaoOuAdmin(int codUsuario, Permissoes permissao);
        SingleResponse<bool> VerificarPermissaoOuAdmin(string login, Permissoes permissao);
    }
}

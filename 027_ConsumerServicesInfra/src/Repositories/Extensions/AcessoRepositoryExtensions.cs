/*
 * Lets callers check a user's permission with a Permissoes enum value by casting it to its integer
 * code and passing that to the repository's own int-based check.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Consumer.Data.Enumeradores;

namespace Consumer.Services.Infra.Repositories.Extensions
{
    public static class AcessoRepositoryExtensions
    {
        public static bool VerificarPermissao(this IAcessoRepository self, int codUsuario,
            Permissoes permissao)
        {
            var codPermissao = (int)permissao;
            return self.VerificarPermissao(codUsuario, codPermissao);
        }
    }
}

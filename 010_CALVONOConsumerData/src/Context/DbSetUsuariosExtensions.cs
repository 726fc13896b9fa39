using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Enumeradores;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetUsuariosExtensions
    {
        /// <summary>
        /// Verifica se o usuário, pelo login, tem a permissão desejada
        /// </summary>
        /// <param name="dbSet">Os usuários</param>
        /// <param name="login">O login do usuário que será conferido a permissão</param>
        /// <param name="permissao">A permissão a ser buscada</param>
        /// <returns>True caso o usuário tenha a permissão, false caso contrário.</returns>
        public static bool TemPermissao(this IDbSet<Entities.USUARIOS> dbSet, string login, Permissoes permissao)
        {
            // Inactive or missing users never have any permission, even administrators.
            var usuario = dbSet.FirstOrDefault(u => u.LOGIN == login && u.ATIVO == "S");
            if (usuario == null)
                return false;
            // Administrators get every permission.
            if (usuario.TIPO == "Administrador")
                return true;

            var codigoPermissao = (int)permissao;
            return dbSet.Any(u => u.CODIGO == usuario.CODIGO && u.ACESSO.Any(a => a.PERMISSAO == codigoPermissao));
        }
    }
}

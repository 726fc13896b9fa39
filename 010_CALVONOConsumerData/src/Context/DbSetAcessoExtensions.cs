using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Enumeradores;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetAcessoExtensions
    {
        /// <summary>
        /// Verifica se o usuário tem a permissão desejada
        /// </summary>
        /// <param name="dbSet">O acesso relacionado ao usuário</param>
        /// <param name="codigoUsuario">O código do usuário que será conferido a permissão</param>
        /// <param name="permissao">A permissão a ser buscada</param>
        /// <returns>True caso o usuário tenha a permissão, false caso contrário.</returns>
        public static bool VerificaPermissao(this IDbSet<Entities.ACESSO> dbSet, int codigoUsuario, Permissoes permissao, ConsumerContext db)
        {
            // Inactive or missing users never have any permission, even administrators.
            var usuario = db.USUARIOS.FirstOrDefault(u => u.CODIGO == codigoUsuario && u.ATIVO == "S");
            if (usuario == null)
                return false;
            // Administrators skip the per-permission lookup and get every permission.
            if (usuario.TIPO == "Administrador") //Aqui ele bate direto se o cara for admin
                return true;

            var count = dbSet.Count(a => a.USUARIO == codigoUsuario && a.PERMISSAO == (int)permissao);
            if (count > 0)
                return true;

            return false;
        }
    }
}

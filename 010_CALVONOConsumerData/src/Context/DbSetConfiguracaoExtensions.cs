using System.Data.Entity;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetConfiguracaoExtensions
    {
        /// <summary>
        /// Also returns true when neither parameter row exists, because All over an empty set is
        /// true.
        /// </summary>
        public static bool TemCredenciaisIfood(this IDbSet<CONFIGURACAO> dbSet)
        {
            return dbSet
                .Where(c =>
                           c.PARAMETRO == ParametrosEnum.IfoodUsuario.Parametro.ToString()
                           || c.PARAMETRO == ParametrosEnum.IfoodSenha.Parametro.ToString())
                .All(c => !string.IsNullOrEmpty(c.VALOR));
        }
    }
}

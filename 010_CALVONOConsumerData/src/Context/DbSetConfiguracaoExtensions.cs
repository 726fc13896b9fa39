using System.Data.Entity;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetConfiguracaoExtensions
    {
        /// <summary>
        /// Returns true only when both parameter rows exist and every one of them has a value.
        /// </summary>
        public static bool TemCredenciaisIfood(this IDbSet<CONFIGURACAO> dbSet)
        {
            return dbSet
                .Where(c =>
                           c.PARAMETRO == ParametrosEnum.IfoodUsuario.Parametro.ToString()
                           || c.PARAMETRO == ParametrosEnum.IfoodSenha.Parametro.ToString())
                .GroupBy(c => c.PARAMETRO)
                .Count(g => g.All(c => !string.IsNullOrEmpty(c.VALOR))) == 2;
        }
    }
}

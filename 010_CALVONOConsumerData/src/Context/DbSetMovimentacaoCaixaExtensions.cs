using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetMovimentacaoCaixaExtensions
    {
        /// <summary>
        /// Pesquisa a movimentação de caixa de uma conta a pagar.
        /// </summary>
        /// <param name="dbSset">Conjunto de movimentações de caixa.</param>
        /// <param name="codigoContaPagar">código da conta a pagar.</param>
        /// <returns>A movimentação encotrada, caso contrário retorna null.</returns>
        public static CAIXAOPERACAO RetornaPorContaPagar(this IDbSet<CAIXAOPERACAO> dbSset, int codigoContaPagar)
        {
            return dbSset.FirstOrDefault(p => p.CODIGOCONTASPAGAR == codigoContaPagar);
        }
    }
}

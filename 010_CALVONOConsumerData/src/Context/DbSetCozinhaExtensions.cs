/*
 * Lists kitchens with a printer description for display. Raw SQL left-joins each kitchen to
 * ConfigLocal and maps the three columns onto Cozinha_CustomView. A kitchen with several
 * ConfigLocal rows appears once per row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetCozinhaExtensions
    {
        public static List<Cozinha_CustomView> Listar(this IDbSet<COZINHAS> dbSet, ConsumerContext db, int limit)
        {
            // A kitchen without a printer gets the SOMENTEMONITORDESC text followed by the IP or
            // an empty string. TRIM drops the trailing space when the IP is missing.
            string sql = "SELECT Cozinhas.CODIGO, Cozinhas.DESCRICAO, TRIM(COALESCE(ConfigLocal.Impressora, '* Somente Monitor *') || ' ' || COALESCE(ConfigLocal.IP, '')) AS IMPRESSORA"
                            + " FROM Cozinhas"
                            + " LEFT JOIN ConfigLocal ON Cozinhas.Codigo = ConfigLocal.CodigoCozinha ";
            List<Cozinha_CustomView> query = db.Database.SqlQuery<Cozinha_CustomView>(sql).ToList();

            // The limit is applied after all rows are loaded, and zero or a negative value means
            // no limit.
            if (limit > 0)
            {
                query = query.Take(limit).ToList();
            }

            return query.ToList();
        }
    }

    public class Cozinha_CustomView
    {
        /// <summary>
        /// Same text the SQL uses for kitchens with no printer configured.
        /// </summary>
        public const string SOMENTEMONITORDESC = "* Somente Monitor *";

        public int? CODIGO { get; set; }
        public string DESCRICAO { get; set; }
        public string IMPRESSORA { get; set; }
    }
}

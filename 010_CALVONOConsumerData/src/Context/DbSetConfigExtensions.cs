/*
 * Builds the list of table or tab numbers from 1 up to CONFIG.NUMEROFICHAS, skipping blocked
 * numbers and attaching the open order, if any, to each remaining number. Blocked numbers, open
 * orders and the count are each loaded once and then matched in memory inside the loop.
 * MesaOuComandas carries the result for one number.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetConfigExtensions
    {
        public static List<MesaOuComandas> ListarMesasOuComandas(this IDbSet<CONFIG> dbSet, IDbSet<PEDIDOS> dbSetPedidos, IDbSet<MESACOMANDABLOQUEADA> dbSetBloqueada)
        {
            var lstMesas = new List<MesaOuComandas>();

            var lstMesasBloqueadas = (from b in dbSetBloqueada.AsNoTracking()
                                      orderby b.NUMERO
                                      select b.NUMERO).ToList();

            var lstPedidos = dbSetPedidos.ListarMesasOuComandasAbertos().AsNoTracking().Include(p => p.PEDIDOMESAS).ToList();
            
            // Only the first CONFIG row is read. With no row the count is 0 and the list comes
            // back empty.
            var config = (from c in dbSet
                          select c.NUMEROFICHAS).FirstOrDefault();

            for (int i = 1; i <= config; i++)
            {
                if (lstMesasBloqueadas.Contains(i))
                    continue;

                var mesaComanda = new MesaOuComandas()
                {
                    Numero = i,
                };

                // An order matches by its own NUMERO or by any linked PEDIDOMESAS number. An order
                // numbered 7 that holds a PEDIDOMESAS entry for 8 therefore marks both 7 and 8.
                var dbPedido = lstPedidos.FirstOrDefault(p => p.NUMERO == i || p.PEDIDOMESAS.Any(pm => pm.NUMERO == i));
                if (dbPedido != null)
                {
                    mesaComanda.CodigoPedido = dbPedido.CODIGO;
                    mesaComanda.ContaSolicitada = dbPedido.CONTASOLICITADA == "S";
                }

                lstMesas.Add(mesaComanda);
            }

            return lstMesas;
        }
    }

    public class MesaOuComandas
    {
        public int Numero { get; set; }
        public int? CodigoPedido { get; set; }
        public bool ContaSolicitada { get; set; }
    }
}

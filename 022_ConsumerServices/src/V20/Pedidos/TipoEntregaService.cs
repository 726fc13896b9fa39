/*
 * Reads delivery types through Options.Unit.TipoEntrega and returns each one as a pair of its
 * CODIGO and DESCRICAO. Any error is logged and returned as a failed list response.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Delivery types not deleted, as code and description, in CODIGO order.
    /// </summary>
    public class TipoEntregaService : ServiceUnit, ITipoEntregaService
    {
        public ListResponse<KeyValuePair<int, string>> ListarChaveValor()
        {
            try
            {
                // The selection is built inside the try, so everything from here on reports
                // failures as a response.
                var select = new EFSelectParam<TIPOENTREGA>
                {
                    Filter = r => r.DATADELETE == null,
                    Order = r => r.OrderBy(c => c.CODIGO)
                };

                // Each row becomes one pair, key CODIGO and value DESCRICAO, in the order set
                // above.
                return new ListResponse<KeyValuePair<int, string>>(Options.Unit.TipoEntrega.Select(select, r => new KeyValuePair<int, string>(r.CODIGO, r.DESCRICAO)));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<int, string>>(ex);
            }
        }
    }
}

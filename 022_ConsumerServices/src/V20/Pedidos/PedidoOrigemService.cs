/*
 * Lists order sources read through Options.Unit.PedidoOrigem, either as mapped models or as code
 * and description pairs. Both methods use the selection from CriarSelecao, so they return the same
 * rows in the same order. Errors are logged and returned as failed list responses.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoOrigemModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Order sources not deleted, in CODIGO order.
    /// </summary>
    public class PedidoOrigemService : ServiceUnit, IPedidoOrigemService
    {
        /// <summary>
        /// Builds a new selection on each call: rows with DATADELETE set are filtered out and the
        /// rest are sorted ascending by CODIGO.
        /// </summary>
        private static EFSelectParam<PEDIDOORIGEM> CriarSelecao()
        {
            return new EFSelectParam<PEDIDOORIGEM>
            {
                Filter = r => r.DATADELETE == null,
                Order = r => r.OrderBy(c => c.CODIGO)
            };
        }

        public ListResponse<PedidoOrigemModel> Listar()
        {
            try
            {
                // Each selected row is converted by MapperPedidoOrigem.Map.
                return new ListResponse<PedidoOrigemModel>(Options.Unit.PedidoOrigem.Select(CriarSelecao(), MapperPedidoOrigem.Map));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoOrigemModel>(ex);
            }
        }

        public ListResponse<KeyValuePair<int, string>> ListarChaveValor()
        {
            try
            {
                // Only CODIGO and DESCRICAO are kept, as key and value.
                return new ListResponse<KeyValuePair<int, string>>(Options.Unit.PedidoOrigem.Select(CriarSelecao(), r => new KeyValuePair<int, string>(r.CODIGO, r.DESCRICAO)));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<int, string>>(ex);
            }
        }
    }
}

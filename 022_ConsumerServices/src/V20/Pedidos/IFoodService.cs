/*
 * Answers whether an order still has pending iFood items by finding the iFood record linked to the
 * order code and checking its items. Errors are logged and returned inside the response instead of
 * thrown.
 */
using Consumer.Abstractions;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public class IFoodService : ServiceUnit, IIFoodService
    {
        public SingleResponse<bool> VerificarItensPendentes(int codPedido)
        {
            SingleResponse<bool> retorno;
            bool itensPendentes = false;

            try
            {
                var ifoodPedidoFilter = new EFFilterParam<IFOODPEDIDO>
                {
                    Filter = r => r.CODIGOPEDIDOCONSUMER == codPedido
                };
                var ifoodPedido = Options.Unit.IFoodPedido.FindFirst(ifoodPedidoFilter);
                if (ifoodPedido != null)
                {
                    // True only when at least one item has the status "Pendente" (exact,
                    // case-sensitive match) and no DATADELETE; an order with no iFood record gives
                    // false.
                    itensPendentes = ifoodPedido.IFOODPEDIDOITENS.Any(w => w.STATUS == "Pendente" && !w.DATADELETE.HasValue);
                }

                retorno = new SingleResponse<bool>(itensPendentes);
            }
            catch (ResponseException exResponse)
            {
                Logger?.WriteResponse(exResponse.Response);
                // A ResponseException keeps its own response, converted to the bool-typed shape.
                retorno = exResponse.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<bool>(ex);
            }
            return retorno;
        }

    }
}

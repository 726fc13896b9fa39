/*
 * Looks up the MeldaNia identifier stored for an order and returns it in a SingleResponse, turning
 * a missing record or any other failure into an unsuccessful response instead of an exception.
 * Inicializar only defers to the base class.
 */
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Pedidos
{
    public class MeldaNiaService :
        ServiceUnit,
        IMeldaNiaService
    {
        public override void Inicializar()
        {
            base.Inicializar();
        }

        public SingleResponse<string> ObterIdentificador(int codPedido)
        {
            try
            {
                MELDANIAPEDIDO identificador = Options.Unit.MeldaNiaPedido.SelecionarPedido(codPedido);

                if (identificador == null)
                    throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codPedido));

                return new SingleResponse<string>(identificador.GUIDPEDIDOMELDANIA);
            }
            catch (ResponseException ex)
            {
                // Failures that already carry a response are logged and returned with that
                // content, converted to the string response type; anything else is logged as an
                // exception and wrapped.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<string>(ex);
            }
        }
    }
}

/*
 * Computes the part of an order's service fee or discount that applies to a given value. Each
 * method loads the non-deleted order without tracking and reads its stored percentage. When that
 * percentage is zero but the order has a positive total, it derives one from TotalizarItens. Any
 * failure, including a missing order, is logged and returned inside the response instead of being
 * thrown.
 */
using System;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Fiscal;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using static CALVONO.Common.Helper;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Enumeradores;
using ValidationException = Consumer.CommonObjects.RuleValidationException;

namespace Consumer.Services.Pedido;

public partial class PedidoService
{
    public SingleResponse<decimal> CalcularTaxaServicoParcial(int codPedido, decimal valor)
    {
        try
        {
            var pedido = Db.PEDIDOS
                           .AsNoTracking()
                           .FirstOrDefault(r => r.CODIGO == codPedido && r.DATADELETE == null);

            // The validation error thrown here is caught below, so callers get it back as a failed
            // response.
            if (pedido == null)
                throw new ValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

            var percentual = pedido.PERCENTUALTAXASERVICO ?? 0;
            // A null or zero stored rate with a positive service total falls back to a rate
            // derived from the totalized service base. If totalizing fails or gives no model, the
            // rate stays 0 and so does the result.
            if (percentual == 0 && pedido.TOTALSERVICO > 0)
            {
                var detalhes = TotalizarItens(codPedido);
                if (detalhes.Success && (detalhes.Model != null))
                {
                    var vlrBaseCalc = detalhes.Model.ValorBaseCalculoServico;
                    percentual = CalculoHelper.CalcularPercentual(vlrBaseCalc, pedido.TOTALSERVICO.Value);
                }
            }
            // Example: a valor of 80 with a percentual of 10 gives 80 × 10 / 100 = 8, which
            // Truncar then formats to 2 decimal places.
            return new SingleResponse<decimal>(FormatacaoHelper.Truncar((valor) * (percentual / 100), 2));

        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<decimal>(ex);
        }
    }

    public SingleResponse<decimal> CalcularValorDescontoParcial(int codPedido, decimal valor)
    {
        try
        {
            var pedido = Db.PEDIDOS
                           .AsNoTracking()
                           .FirstOrDefault(r => r.CODIGO == codPedido && r.DATADELETE == null);

            if (pedido == null)
                throw new ValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));

            var percentual = pedido.PERCENTUALDESCONTO ?? 0;
            if (percentual == 0 && pedido.TOTALDESCONTO > 0)
            {
                var detalhes = TotalizarItens(codPedido);
                if (detalhes.Success && (detalhes.Model != null))
                {
                    // The discount rate is derived from the total of non-tip items, while the
                    // service fee above uses the service calculation base.
                    var vlrBaseCalc = detalhes.Model.ValorTotalItensNaoGorjeta;
                    percentual = CalculoHelper.CalcularPercentual(vlrBaseCalc, pedido.TOTALDESCONTO.Value);
                }
            }
            return new SingleResponse<decimal>(FormatacaoHelper.Truncar((valor) * (percentual / 100), 2));

        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<decimal>(ex);
        }
    }


}

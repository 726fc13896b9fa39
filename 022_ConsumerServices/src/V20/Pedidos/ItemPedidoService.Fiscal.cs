/*
 * Works out the exempted ICMS for a single order item and returns it wrapped in a response. It
 * first reads the fiscal configuration. If NFC-e is off or no calculation form is set, it returns
 * an item whose exempted value and description fields are both null. Otherwise it loads the
 * product's ICMS data and the order, and hands both to CalcularIcms with the configured
 * calculation form. Failures are logged and turned into responses instead of propagating.
 */
using CALVONO.Common.Extensions;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using System;
using System.Runtime.CompilerServices;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region Retornar Icms Desonerado
        /// <summary>
        /// Calcula o icms desonerado do item
        /// </summary>
        /// <param name="codPedido">Código único do pedido</param>
        /// <param name="codProduto">Código único do produto</param>
        /// <param name="valorTotalItem">Valor do Item</param>
        /// <returns></returns>
        public SingleResponse<NFeItemIcms> RetornarIcmsDesoneradoItem(int codPedido, int codProduto, decimal? valorTotalItem)
        {
            try
            {
                var configFiscal = ConfiguracaoFlyweight.GetFiscalConfig(false);

                // The null check on the string form treats an unset calculation form as "nothing
                // to compute", so no lookups happen in that case.
                if (!configFiscal.NFCeAtivo || configFiscal.FormaCalcIcmsDeson.ToStringOrNull() == null)
                {
                    return new SingleResponse<NFeItemIcms>(
                       new NFeItemIcms
                       {
                           N28a_vICMSDeson = null,
                           N28_ICMSDesonDescNF = null,
                       });
                }
                var infoIcms = SrvCreator.CriarTributoService().SelecionarInfoIcms(codProduto);
                var pedido = Options.Unit.Pedido.Find(codPedido);

                // The order's flag tells the calculator whether the exempted amount lowers the
                // invoice total.
                var retornoFinal = Consumer.Services.Fiscal.CalculadoraImpostos.CalcularIcms(infoIcms, valorTotalItem.ToDecimal(), configFiscal.FormaCalcIcmsDeson, pedido.ICMSDESONDIMINUIVALORNF);

                return new SingleResponse<NFeItemIcms>(retornoFinal);

            }
            catch (ResponseException re)
            {
                // A ResponseException already carries a prepared response, so that response is
                // logged and converted as it is, which keeps its original message.
                Logger?.WriteResponse(re.Response);
                return re.Response.ToSingleResponse<NFeItemIcms>();
            }
            catch (Exception ex)
            {
                // Any other exception becomes an error response built from the exception.
                Logger?.WriteException(ex);
                return new SingleResponse<NFeItemIcms>(ex);
            }
        }
        #endregion
    }
}

/*
 * Builds provider-specific request addresses and converts statuses for the Open Delivery
 * integration. Base addresses come from a switch over the known providers. Status conversion uses
 * the tables in OpenDeliveryEventCode.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Service.OpenDelivery.Models.Response;

namespace DeliveryIntegration.Service.OpenDelivery.Utils
{
    public static class OpenDeliveryHelper
    {
        /// <summary>
        /// Joins base and endpoint with exactly one slash, so a base ending in a slash plus the
        /// endpoint "/orders" still gives base/orders. Unknown providers fall back to a default
        /// base address instead of failing.
        /// </summary>
        public static string GetUrl(OpenDeliveryOriginProvider provider, string endpoint)
        {
            var baseUrl = ObterBaseUrl(provider) ?? "https://api.opendelivery.com.br/od/sb";
            return $"{baseUrl.TrimEnd('/')}/{endpoint.TrimStart('/')}";
        }

        private static string ObterBaseUrl(OpenDeliveryOriginProvider provider)
        {
            switch (provider)
            {
                case OpenDeliveryOriginProvider.PickngoFood:
                    return "https://api.pickngo.com.br/api/opendelivery";
                case OpenDeliveryOriginProvider.Logical:
                    return "https://app2.logical.delivery/api/open-delivery";
                case OpenDeliveryOriginProvider.Foody:
                    return "https://app.foodydelivery.com/opendelivery/api";
                default:
                    return null;
            }
        }

        /// <summary>
        /// True only for providers with their own base address, so the fallback that GetUrl uses
        /// never counts as supported.
        /// </summary>
        public static bool ProviderSuportado(OpenDeliveryOriginProvider provider)
        {
            return ObterBaseUrl(provider) != null;
        }

        /// <summary>
        /// Unknown codes give NaoMapeado. A null code throws ArgumentNullException from the
        /// dictionary lookup.
        /// </summary>
        public static StatusOrderIntegration ConverterStatus(string openDeliveyStatus)
        {
            if (!OpenDeliveryEventCode.OpenDeliveryToOrderIntegrationStatusMap.TryGetValue(openDeliveyStatus, out var status))
            {
                return StatusOrderIntegration.NaoMapeado;
            }
            return status;
        }

        /// <summary>
        /// A status with no entry gives an empty string, not null.
        /// </summary>
        public static string ConverterStatus(StatusOrderIntegration statusOrderIntegration)
        {
            if (!OpenDeliveryEventCode.OrderIntegrationToOpenDeliveryStatusMap.TryGetValue(statusOrderIntegration, out var status))
            {
                return string.Empty;
            }
            return status;
        }

        /// <summary>
        /// Returns the path segment for the few statuses that have their own endpoint; for example,
        /// ACEITO_PARCEIRO gives confirm. Every other status gives an empty string.
        /// </summary>
        public static string RetornaUrlStatus(StatusOrderIntegration status)
        {
            switch (status)
            {
                case StatusOrderIntegration.ACEITO_PARCEIRO:
                    return "confirm";
                case StatusOrderIntegration.PRONTO_P_ENTREGA:
                    return "ready";
                case StatusOrderIntegration.ENTREGUE:
                    return "delivered";
                case StatusOrderIntegration.CANCELADO:
                    return "cancel";
                case StatusOrderIntegration.Paid:
                    return "payConfirm";
                default: return "";
            }
        }
    }
}

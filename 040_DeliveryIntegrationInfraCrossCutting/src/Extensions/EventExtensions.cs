using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Responses;
using System;
using System.Collections.Generic;

namespace DeliveryIntegration.Infra.CrossCutting.Extensions
{
    /// <summary>
    /// Tradução dos códigos de evento das plataformas (pedidos e logística do padrão Open Delivery)
    /// e montagem do resultado de cada evento tratado.
    /// </summary>
    public static class EventExtensions
    {
        private static readonly Dictionary<string, StatusOrderIntegration> Codigos =
            new Dictionary<string, StatusOrderIntegration>(StringComparer.OrdinalIgnoreCase)
            {
                // Pedidos
                { "CREATED", StatusOrderIntegration.Sucesso },
                { "PLACED", StatusOrderIntegration.Sucesso },
                { "CONFIRMED", StatusOrderIntegration.CONFIRMED },
                { "PREPARATION_STARTED", StatusOrderIntegration.PREPARATIONSTARTED },
                { "READY_FOR_PICKUP", StatusOrderIntegration.PRONTO_P_ENTREGA },
                { "DISPATCHED", StatusOrderIntegration.SAIU_P_ENTREGA },
                { "DELIVERED", StatusOrderIntegration.DELIVERED },
                { "CONCLUDED", StatusOrderIntegration.FINALIZADO },
                { "CANCELLATION_REQUESTED", StatusOrderIntegration.RetRequestCancel },
                { "CANCELLED", StatusOrderIntegration.CANCELADO_PARCEIRO },
                // Logística
                { "PENDING", StatusOrderIntegration.Pendente },
                { "ACCEPTED", StatusOrderIntegration.CONFIRMED },
                { "REJECTED", StatusOrderIntegration.Recusado },
                { "PICKUP_ONGOING", StatusOrderIntegration.INPROGRESS },
                { "ARRIVED_AT_MERCHANT", StatusOrderIntegration.INPROGRESS },
                { "ORDER_PICKED", StatusOrderIntegration.INPROGRESS },
                { "DELIVERY_ONGOING", StatusOrderIntegration.INPROGRESS },
                { "ARRIVED_AT_CUSTOMER", StatusOrderIntegration.INPROGRESS },
                { "ORDER_DELIVERED", StatusOrderIntegration.DELIVERED },
                { "RETURNING_TO_MERCHANT", StatusOrderIntegration.DEVOLVIDO },
                { "RETURNED_TO_MERCHANT", StatusOrderIntegration.RetornouAoEstabelecimento },
                { "DELIVERY_FINISHED", StatusOrderIntegration.FINALIZADO },
            };

        /// <summary>
        /// Situação a que leva o código do evento; códigos vazios ou desconhecidos são ignorados.
        /// </summary>
        public static StatusOrderIntegration ConverterStatus(this string codigoEvento)
        {
            if (codigoEvento != null && Codigos.TryGetValue(codigoEvento, out var status))
                return status;
            return StatusOrderIntegration.Ignorado;
        }

        /// <summary>Evento tratado com sucesso.</summary>
        public static EventoModel Criar(this NewEventsResponse evento, short providerId, StatusOrderIntegration status, int? orderIntegrationId)
            => new EventoModel
            {
                ProviderId = providerId,
                EventId = evento.id,
                ExternalOrderId = evento.orderId,
                OrderIntegrationId = orderIntegrationId,
                Type = status,
                Processed = true,
                CreatedAt = evento.createdAt,
            };

        /// <summary>Evento cujo tratamento falhou, com a mensagem da falha.</summary>
        public static EventoModel Criar(this NewEventsResponse evento, short providerId, StatusOrderIntegration status, Exception erro)
            => new EventoModel
            {
                ProviderId = providerId,
                EventId = evento.id,
                ExternalOrderId = evento.orderId,
                Type = status,
                Processed = false,
                Message = erro?.Message,
                CreatedAt = evento.createdAt,
            };
    }
}

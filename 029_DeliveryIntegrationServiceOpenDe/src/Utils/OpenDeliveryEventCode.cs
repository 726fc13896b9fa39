/*
 * Defines the Open Delivery event codes as string constants, plus two lookup tables between those
 * codes and the internal StatusOrderIntegration values. OpenDeliveryHelper.ConverterStatus reads
 * the tables, one for each direction. The two tables are written separately and are not inverses
 * of each other.
 */
using DeliveryIntegration.Domain.Enumerators;
using System.Collections.Generic;

namespace DeliveryIntegration.Service.OpenDelivery.Utils
{
    public static class OpenDeliveryEventCode
    {
        public const string Created = "CREATED";
        public const string Pending = "PENDING";
        public const string Accepted = "ACCEPTED";
        public const string Rejected = "REJECTED";
        public const string PickupOngoing = "PICKUP_ONGOING";
        public const string ArrivedAtMerchant = "ARRIVED_AT_MERCHANT";
        public const string OrderPicked = "ORDER_PICKED";
        public const string DeliveryOngoing = "DELIVERY_ONGOING";
        public const string ArrivedAtCustomer = "ARRIVED_AT_CUSTOMER";
        public const string OrderDelivered = "ORDER_DELIVERED";
        public const string ReturningToMerchant = "RETURNING_TO_MERCHANT";
        public const string ReturnedToMerchant = "RETURNED_TO_MERCHANT";
        public const string DeliveryFinished = "DELIVERY_FINISHED";
        public const string Cancelled = "CANCELLED";
        public const string CancellationRequested = "CANCELLATION_REQUESTED";

        /// <summary>
        /// Maps an incoming code to an internal status. Lookups use the default case-sensitive
        /// string comparer, so "created" finds nothing and converts to NaoMapeado. Several codes
        /// share a status: REJECTED and CANCELLED both give CANCELADO_PARCEIRO, and CREATED and
        /// ACCEPTED both give PREPARACAO. CANCELLATION_REQUESTED is listed but maps to NaoMapeado,
        /// the same result as an unknown code. A repeated key in this initializer would throw when
        /// the class is initialized.
        /// </summary>
        public static readonly Dictionary<string, StatusOrderIntegration> OpenDeliveryToOrderIntegrationStatusMap = new Dictionary<string, StatusOrderIntegration>
        {
            { Created,                  StatusOrderIntegration.PREPARACAO },
            { Pending,                  StatusOrderIntegration.Pendente },
            { Accepted,                 StatusOrderIntegration.PREPARACAO },
            { Rejected,                 StatusOrderIntegration.CANCELADO_PARCEIRO },
            { PickupOngoing,            StatusOrderIntegration.EmPreparacao },
            { ArrivedAtMerchant,        StatusOrderIntegration.Feito },
            { OrderPicked,              StatusOrderIntegration.Coletado },
            { DeliveryOngoing,          StatusOrderIntegration.SAIU_P_ENTREGA },
            { ArrivedAtCustomer,        StatusOrderIntegration.ChegouNoCliente },
            { OrderDelivered,           StatusOrderIntegration.ENTREGUE },
            { ReturningToMerchant,      StatusOrderIntegration.DEVOLVIDO },
            { ReturnedToMerchant,       StatusOrderIntegration.RetornouAoEstabelecimento },
            { DeliveryFinished,         StatusOrderIntegration.FINALIZADO },
            { CancellationRequested,    StatusOrderIntegration.NaoMapeado },
            { Cancelled,                StatusOrderIntegration.CANCELADO_PARCEIRO }
        };

        /// <summary>
        /// Maps an internal status to an outgoing code; it has fourteen entries against fifteen in
        /// the table above. A round trip can change the value: ACCEPTED reads as PREPARACAO, which
        /// writes back as CREATED. No entry produces CANCELLATION_REQUESTED, and statuses missing
        /// here convert to an empty string.
        /// </summary>
        public static readonly Dictionary<StatusOrderIntegration, string> OrderIntegrationToOpenDeliveryStatusMap = new Dictionary<StatusOrderIntegration, string>
        {
            { StatusOrderIntegration.PREPARACAO,             Created },
            { StatusOrderIntegration.Pendente,               Pending },
            { StatusOrderIntegration.ACEITO_PARCEIRO,        Accepted },
            { StatusOrderIntegration.Recusado,               Rejected },
            { StatusOrderIntegration.EmPreparacao,           PickupOngoing },
            { StatusOrderIntegration.Feito,                  ArrivedAtMerchant },
            { StatusOrderIntegration.Coletado,               OrderPicked },
            { StatusOrderIntegration.SAIU_P_ENTREGA,         DeliveryOngoing },
            { StatusOrderIntegration.ChegouNoCliente,        ArrivedAtCustomer },
            { StatusOrderIntegration.ENTREGUE,               OrderDelivered },
            { StatusOrderIntegration.DEVOLVIDO,              ReturningToMerchant },
            { StatusOrderIntegration.RetornouAoEstabelecimento, ReturnedToMerchant },
            { StatusOrderIntegration.FINALIZADO,             DeliveryFinished },
            { StatusOrderIntegration.CancelamentoSolicitadoLoja, Cancelled }
        };
    }
}

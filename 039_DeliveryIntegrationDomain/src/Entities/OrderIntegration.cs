/*
 * Entity classes for the hub's own tables around an order received from a delivery platform.
 * OrderIntegration is the root: it is keyed by ID, and its platform order id is read together with
 * PROVIDERORIGIN. The JSON payloads, the event history, the items not found in the local menu and
 * the link to the local order each sit in a separate table keyed or filtered by
 * ORDERINTEGRATIONID. OrderShipping is keyed by the local order instead, because a courier request
 * can exist without any integrated order. DELIVERYHUBPROVIDER names the platforms that
 * PROVIDERORIGIN refers to.
 */
using DeliveryIntegration.Domain.Enumerators;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DeliveryIntegration.Domain.Entities
{
    /// <summary>
    /// Pedido recebido de uma plataforma (ORDERINTEGRATION), com seus eventos, JSONs, itens não
    /// encontrados e o vínculo com o pedido local.
    /// </summary>
    [Table("ORDERINTEGRATION")]
    public class OrderIntegration
    {
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// The platform's id is only unique within a provider; the repository looks orders up by
        /// the pair (PROVIDERORIGIN, ORIGINALID).
        /// </summary>
        public string ORIGINALID { get; set; }
        public string DISPLAYID { get; set; }
        /// <summary>
        /// Holds OrderOriginProvider values, for example 4 for iFood or 10 for OpenDelivery, and is
        /// the foreign key to DELIVERYHUBPROVIDER.ID, which is also short.
        /// </summary>
        public short PROVIDERORIGIN { get; set; }
        public string MERCHANTID { get; set; }
        public string INTEGRATIONEVENTID { get; set; }
        public StatusOrderIntegration STATUSORDER { get; set; }
        /// <summary>
        /// Set to Issues when some item was not found, in which case the FAULTITEMS rows list those
        /// items.
        /// </summary>
        public StatusItemsOrderIntegration STATUSITEMS { get; set; }
        public bool ISINTEGRATED { get; set; }
        public bool ISIMPORTED { get; set; }
        public bool ISSHIPPABLE { get; set; }
        public bool ISCANCELED { get; set; }
        public DateTime INSERTEDAT { get; set; }
        public DateTime? UPDATEDAT { get; set; }
        public DateTime? DELETEDAT { get; set; }

        [ForeignKey(nameof(PROVIDERORIGIN))]
        public virtual DELIVERYHUBPROVIDER DELIVERYHUBPROVIDER { get; set; }
        /// <summary>
        /// At most one link per order, because OrderIntegrationLocalLink uses ORDERINTEGRATIONID as
        /// its own key.
        /// </summary>
        public virtual OrderIntegrationLocalLink LOCALLINK { get; set; }
        /// <summary>
        /// One row per order for the same reason: ORDERINTEGRATIONID is the key of
        /// OrderIntegrationJson.
        /// </summary>
        public virtual OrderIntegrationJson JSON { get; set; }
        /// <summary>
        /// Both collections start empty, so a new order can take events and fault items without a
        /// null check.
        /// </summary>
        public virtual ICollection<OrderIntegrationEvents> EVENTS { get; set; } = new List<OrderIntegrationEvents>();
        public virtual ICollection<OrderIntegrationFaultItems> FAULTITEMS { get; set; } = new List<OrderIntegrationFaultItems>();
    }

    [Table("ORDERINTEGRATIONEVENTS")]
    public class OrderIntegrationEvents
    {
        [Key]
        public int ID { get; set; }
        public int ORDERINTEGRATIONID { get; set; }
        public string ORDEREVENTID { get; set; }
        /// <summary>
        /// Each event records a status, so the history of status changes is the list of these rows
        /// ordered by INSERTEDAT.
        /// </summary>
        public StatusOrderIntegration STATUSORDER { get; set; }
        public string DETAILS { get; set; }
        public DateTime INSERTEDAT { get; set; }
    }

    [Table("ORDERINTEGRATIONJSON")]
    public class OrderIntegrationJson
    {
        [Key]
        public int ORDERINTEGRATIONID { get; set; }
        public string ORIGINALJSON { get; set; }
        public string PROCESSEDJSON { get; set; }
        public DateTime INSERTEDAT { get; set; }
    }

    /// <summary>Item recebido que não foi encontrado no cardápio local.</summary>
    [Table("ORDERINTEGRATIONFAULTITEMS")]
    public class OrderIntegrationFaultItems
    {
        [Key]
        public int ID { get; set; }
        public int ORDERINTEGRATIONID { get; set; }
        public string INTEGRATIONITEMID { get; set; }
        /// <summary>
        /// Refers to the received item this item belongs to, so one fault row can stand for a
        /// complement inside a top item.
        /// </summary>
        public string INTEGRATIONTOPITEMID { get; set; }
        public string LOCALREFERENCEID { get; set; }
        public string NAME { get; set; }
        public decimal QUANTITY { get; set; }
        public decimal PRICE { get; set; }
        public string FAULTDETAILS { get; set; }
        /// <summary>
        /// Cleared when the row is created and set by IIntegrationOrderDataService.RevisarFaultItem
        /// once the item has been reviewed.
        /// </summary>
        public bool REVIEWED { get; set; }
        public DateTime INSERTEDAT { get; set; }
        public DateTime? UPDATEDAT { get; set; }
    }

    /// <summary>Vínculo entre o pedido integrado e o pedido local.</summary>
    [Table("ORDERINTEGRATIONLOCALLINK")]
    public class OrderIntegrationLocalLink
    {
        [Key]
        public int ORDERINTEGRATIONID { get; set; }
        public int LOCALORDERID { get; set; }
        public DateTime INSERTEDAT { get; set; }
    }

    /// <summary>Entrega solicitada a um parceiro de logística para um pedido local.</summary>
    [Table("ORDERSHIPPING")]
    public class OrderShipping
    {
        [Key]
        public int ID { get; set; }
        public string EXTERNALID { get; set; }
        public int LOCALORDERID { get; set; }
        /// <summary>
        /// Nullable because a courier can be requested for a local order that did not come from a
        /// platform.
        /// </summary>
        public int? ORDERINTEGRATIONID { get; set; }
        public short PROVIDERORIGIN { get; set; }
        /// <summary>
        /// Holds OpenDeliveryOriginProvider values, such as 2 for Logical, when the courier comes
        /// from an Open Delivery logistics partner.
        /// </summary>
        public short? SUBPROVIDERID { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts of the Consumer tables, so converting between them
        /// can round.
        /// </summary>
        public double? VALUE { get; set; }
        public string TRACKINGURL { get; set; }
        public string METHOD { get; set; }
        public string BRAND { get; set; }
        public int LOCALUSERID { get; set; }
        public DateTime INSERTEDAT { get; set; }
        public DateTime? DELETEDAT { get; set; }
    }

    [Table("DELIVERYHUBPROVIDER")]
    public class DELIVERYHUBPROVIDER
    {
        [Key]
        public short ID { get; set; }
        public string NAME { get; set; }
        public string DOCUMENTNUMBER { get; set; }
    }
}

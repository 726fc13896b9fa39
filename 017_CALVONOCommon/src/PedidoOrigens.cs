using System;
using System.ComponentModel;

namespace CALVONO.Common
{
    /// <summary>
    /// Origem de quando o pedido foi feito para ser trazido para nosso Sistema.
    /// </summary>
    public enum PedidoOrigens
    {
        /// <summary>
        /// Este pedido foi aberto desde o nosso DescktopPDV.
        /// </summary>
        [Description("Desktop")]
        Desktop = 1,

        /// <summary>
        /// Esta origem foi integrada via API do Sistema de Comanda Mobile MeldaNia.
        /// </summary>        
        [Description("Comanda Mobile")]
        ComandaMobile = 2,

        /// <summary>
        /// Esta origem foi integrada via API do Sistema de Pedidos Mobile MeldaNia.
        /// </summary>        
        [Description("Cardápio QR")]
        CardapioDigital = 3,

        /// <summary>
        /// Esta origem foi integrada via API do Sistema de Pedidos Marceplace IFood.
        /// </summary>
        [Obsolete("iFood não é mais utilizado como origem de pedidos, favor utilizar DeliveryHub com Provider informado")]
        [Description("iFood")]
        Ifood = 4,

        /// <summary>
        /// Integração através do app Meldania em sua versao gratis
        /// </summary>
        [Obsolete("MeldaNia - Grátis não é mais utilizado como origem de pedidos, favor utilizar MeldaNia - App/Site")]
        [Description("MeldaNia - Grátis")]
        MeldaNiaGratis = 5,

        /// <summary>
        /// Integração através do app Meldania ou Site White Label
        /// </summary>
        [Description("MeldaNia - App/Site")]
        MeldaNiaAppSite = 6,

        /// <summary>
        /// Integração através dos Apps DeliveryHub (iFood / Siren / 99Food...)
        /// </summary>
        [Description("DeliveryHub")]
        DeliveryHub = 7,

        /// <summary>
        /// Pedido realizado através do Totem.
        /// </summary>
        [Description("Totem")]
        Totem = 8,

        /// <summary>
        /// Integração via Rappi.
        /// </summary>
        [Description("Rappi")]
        Rappi = 9,

        /// <summary>
        /// Integração via Click Retire.
        /// </summary>
        [Description("Click Retire")]
        ClickRetire = 10,

        // Another name the callers use for the same stored value.
        [Description("iFood")]
        iFood = 4,

        // Other name the callers use: an order keyed in by hand at the PDV.
        [Description("Desktop")]
        Manual = Desktop,
        // Other names the order services use for the same stored values.
        [Description("iFood")]
        IFood = Ifood,
        /// <summary>
        /// iFood and IFood both equal the obsolete Ifood (4) but are not marked Obsolete
        /// themselves. Desktop (1) also answers to Manual, PDV, Pdv, Sistema and Balcao, so
        /// ToString on 1 may return any of them. Persist and compare by number.
        /// </summary>
        [Description("Desktop")]
        PDV = Desktop,
        [Description("Desktop")]
        Pdv = Desktop,
        [Description("Comanda Mobile")]
        MOBILE = ComandaMobile,
        /// <summary>
        /// MeldaNia is 6, the app/site origin, not the obsolete MeldaNiaGratis (5).
        /// </summary>
        [Description("MeldaNia - App/Site")]
        MeldaNia = MeldaNiaAppSite,
        [Description("Desktop")]
        Sistema = Desktop,
        [Description("Desktop")]
        Balcao = Desktop,
        /// <summary>
        /// OrderIntegration is 7, the same as DeliveryHub.
        /// </summary>
        [Description("DeliveryHub")]
        OrderIntegration = DeliveryHub,
        // Other names the mobile app uses for the same stored values.
        [Description("Comanda Mobile")]
        Mobile = ComandaMobile,
        /// <summary>
        /// Mobile and ConsumerAppLIO equal 2, the same as ComandaMobile.
        /// </summary>
        [Description("Comanda Mobile")]
        ConsumerAppLIO = ComandaMobile
    }
}

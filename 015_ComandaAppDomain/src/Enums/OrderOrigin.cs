/*
 * Channels an order can come from, numbered from 1. Each Description attribute holds a display
 * label, which can differ from the member name, so the attribute rather than the name should be
 * used for display.
 */
using System.ComponentModel;

namespace ComandaApp.Domain.Enums;

public enum OrderOrigin
{
    [Description("Desktop")]
    Desktop = 1,

    [Description("Comanda Mobile")]
    MobileCommand = 2,

    [Description("Cardápio QR")]
    DigitalMenu = 3,

    [Description("Ifood")]
    Ifood = 4,

    [Description("MeldaNia - Grátis")]
    MeldaNiaFree = 5,

    [Description("MeldaNia - App/Site")]
    MeldaNiaAppSite = 6,

    [Description("DeliveyHub - iFood")]
    DeliveryHub = 7,

    [Description("Totem")]
    Totem = 8
}

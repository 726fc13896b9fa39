/*
 * WhatsApp CRM integration mode, each member labelled by a Description attribute.
 */
using System.ComponentModel;

namespace CALVONO.Common
{
    public enum CrmWhatsAppTipoIntegracao
    {
        [Description("Nenhuma")]
        Nenhuma = 0,
        [Description("QRCode")]
        QRCode = 1,
        [Description("MetaAPI")]
        MetaAPI = 2
    }
}

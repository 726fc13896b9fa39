/*
 * Holds a client document for an order: its number as text and its document type.
 */
using CALVONO.Common.Fiscal;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class DocumentoClienteParam
    {
        public string Numero { get; set; }
        public TiposDocumentoDestinatario Tipo { get; set; }
    }
}

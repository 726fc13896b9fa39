using System;
using System.Collections.Generic;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Recipient and delivery data of an order used when its fiscal note is issued.
    /// </summary>
    public class IdentificacaoNota
    {
        public short IcmsDesonDiminuiValorNF { get; set; }
        public bool EntregaDomicilio { get; set; }
        public TiposDocumentoDestinatario TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
    }
}

/*
 * Full customer record with no length limits. It adds a deletion time, the credit account limit
 * and balance, and two flags stored as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CALVONO.Common.Fiscal;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels
{
    public class ClienteModel
    {
        [Key]
        public int Codigo { get; set; }

        public string Nome { get; set; }

        public string Telefone { get; set; }

        public string TelefoneCelular { get; set; }

        public string TelefoneRecado { get; set; }

        public string Email { get; set; }

        public string Documento { get; set; }

        public TiposDocumentoDestinatario TipoDocumento { get; set; }

        public DateTime? ExcluidoEm { get; set; }

        public string WhatsAppId { get; set; }

        /// <summary>
        /// ArquivarFiado and BloquearVendaAposLimite are strings, unlike the bool flags on
        /// ClienteDto, so callers must know the stored text format.
        /// </summary>
        public string ArquivarFiado { get; set; }

        public string BloquearVendaAposLimite { get; set; }

        public decimal LimiteCreditoContaCorrente { get; set; }

        public decimal SaldoAtualContaCorrente { get; set; }
    }
}

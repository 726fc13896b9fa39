using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    /// <summary>
    /// Queue message asking for one customer to be checked against one campaign.
    /// </summary>
    public class InfoCrmMensagemCampanha
    {
        /// <summary>
        /// Codigo do cliente que será verificado.
        /// </summary>
        public int CodigoCliente { get; set; }
        /// <summary>
        /// Codigo da campanha
        /// </summary>
        public int CodigoCampanha { get; set; }
        /// <summary>
        /// Codigo relacionado a I_CLIENTE_CAMPANHA
        /// </summary>
        public int? CodigoCampanhaCliente { get; set; }
        /// <summary>
        /// Data atual esperada para execução, lembrando que esse código vai ser executado pela fila.
        /// </summary>
        public DateTime? VerificadoEm { get; set; }
        /// <summary>
        /// Codigo do pedido realizado.
        /// </summary>
        public int? CodigoPedido { get; set; }

    }
}

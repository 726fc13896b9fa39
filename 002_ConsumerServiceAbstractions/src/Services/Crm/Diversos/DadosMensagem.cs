using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Diversos
{
    /// <summary>
    /// Values put into campaign message placeholders. Each field lines up with one
    /// CampanhaVariaveis name.
    /// </summary>
    public class DadosMensagem
    {
        /// <summary>
        /// Telefone do contato
        /// </summary>
        public string Telefone { get; set; }
        /// <summary>
        /// Código do último pedido do cliente.
        /// </summary>
        public int? CodigoPedido { get; set; }
        /// <summary>
        /// Nome completo do contato.
        /// </summary>
        public string NomeCliente { get; set; }
        /// <summary>
        /// Somente o primeiro nome.
        /// </summary>
        public string PrimeiroNome { get; set; }
        /// <summary>
        /// Produto mais pedido pelo cliente.
        /// </summary>
        public string ProdutoPreferido { get; set; }
        /// <summary>
        /// Quando foi a última compra consumer.
        /// </summary>
        public DateTime? UltimaCompra { get; set; }
        /// <summary>
        /// Link do cardapio em caso de envio de link na mensagem.
        /// </summary>
        public string LinkCardapio { get; set; }
        /// <summary>
        /// Saldo de cashback consumer.
        /// </summary>
        public decimal SaldoCashBackConsumer { get; set; }
        /// <summary>
        /// Identificador base I_WHATSAPP_API que deve ser obtido antes de
        /// fazer as chamadas necessárias.
        /// </summary>
        public string WhatsAppId { get; set; }
    }
}

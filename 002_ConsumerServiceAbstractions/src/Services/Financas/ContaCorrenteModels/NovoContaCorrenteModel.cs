using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    /// <summary>
    /// A new tab (conta corrente) entry; normally only one of Credito and Debito is filled.
    /// </summary>
    public class NovoContaCorrenteModel
    {
        public int CodigoCliente { get; set; }

        /// <summary>
        /// Login do usuario logado
        /// </summary>
        public int? CodigoUsuario { get; set; }

        /// <summary>
        /// Número do pedido que está sendo pago em parte ou totalmente.
        /// </summary>
        public int? CodigoPedido { get; set; }

        /// <summary>
        /// Número do pagamento que foi recebido.
        /// </summary>
        public int? CodigoPagamento { get; set; }

        public decimal? Credito { get; set; }
        public decimal? Debito { get; set; }

        [StringLength(200)]
        public string Observacao { get; set; }

        /// <summary>
        /// When set, this entry reverses the entry with that code.
        /// </summary>
        public int? CodigoContaEstornada { get; set; }
    }
}

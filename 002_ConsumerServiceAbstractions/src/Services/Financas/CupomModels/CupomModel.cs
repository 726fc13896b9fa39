/*
 * Defines a discount coupon with a validity window, active and hidden flags, first-purchase and
 * minimum order rules, and overall and per-client usage limits. The discount amount comes with its
 * type and application kind held as free text, alongside insert, update and delete timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.CupomModels
{
    public class CupomModel
    {
        public int Codigo { get; set; }
        /// <summary>
        /// DataAnnotations validation rejects a null or empty name and any name over 20 characters.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string Nome { get; set; }
        public DateTime ValidadeInicio { get; set; }
        public DateTime ValidadeFim { get; set; }
        public bool Ativo { get; set; }
        public string Origem { get; set; }
        public bool SomentePrimeiraCompra { get; set; }
        public decimal? ValorMinimoPedido { get; set; }
        public int? QtdLimiteGeral { get; set; }
        public int? QtdLimiteCliente { get; set; }
        public decimal DescontoValor { get; set; }
        public string DescontoTipo { get; set; }
        public string AplicacaoTipo { get; set; }
        /// <summary>
        /// Without Required, a null description passes validation; only a length over 60 fails.
        /// </summary>
        [StringLength(60)]
        public string Descricao { get; set; }
        public DateTime DataInsert { get; set; }
        public DateTime? DataUpdate { get; set; }
        public DateTime? DataDelete { get; set; }
        public bool Oculto { get; set; }
    }
}

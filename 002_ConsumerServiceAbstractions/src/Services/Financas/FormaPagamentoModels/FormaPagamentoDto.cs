/*
 * Holds a payment method keyed by Codigo, with a required description of at most 255 characters, a
 * fiscal code, active and online flags, and optional system and credenciadora codes.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels
{
    public class FormaPagamentoDto
    {
        [Key]
        public int Codigo { get; set; }
        [Required]
        [StringLength(255)]
        public string Descricao { get; set; }
        public bool Ativo { get; set; }
        public int CodigoFiscal { get; set; }
        public bool Online { get; set; }
        public bool? Sistema { get; set; }
        public short? CodigoCredenciadoraCartao { get; set; }
    }
}

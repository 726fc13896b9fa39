/*
 * Combines a PedidoEmitido flag with a list of DataAnnotations validation results.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Consumer.Services.Fiscal
{
    public class RespostaPreEnvio
    {
        public bool PedidoEmitido { get; set; }
        public List<ValidationResult> Validacoes { get; set; }
    }
}

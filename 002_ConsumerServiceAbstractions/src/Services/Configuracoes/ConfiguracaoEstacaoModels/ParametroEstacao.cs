/*
 * Describes one station parameter, keyed by station code, group and parameter name;
 * ParametroEstacaoValor adds the stored value.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
    public class ParametroEstacao : IParametroEstacao
    {
        public short CodigoEstacao { get; set; }
        /// <summary>
        /// StringLength only checks values that are set, so a null group passes validation.
        /// </summary>
        [StringLength(20)]
        public string Grupo { get; set; }
        [StringLength(50)]
        public string Parametro { get; set; }
    }

    public class ParametroEstacaoValor : ParametroEstacao
    {
        /// <summary>
        /// Values are limited to 400 characters.
        /// </summary>
        [StringLength(400)]
        public string Valor { get; set; }
    }
}

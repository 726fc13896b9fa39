/*
 * Short code and name, with StringLength capping Nome at 255 characters for validation.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.CanalEnvio
{
    public class CanalEnvioDto
    {
        public short Codigo { get; set; }
        [StringLength(255)]
        public string Nome { get; set; }
    }
}

/*
 * Short code and name pair, without the DTO's length limit.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.CanalEnvio
{
    public class CanalEnvioModel
    {
        public short Codigo { get; set; }
        public string Nome { get; set; }
    }
}

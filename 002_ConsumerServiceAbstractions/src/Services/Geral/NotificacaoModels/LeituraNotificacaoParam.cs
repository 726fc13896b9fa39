/*
 * Identifies a reader by a short station code and an integer user code.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels
{
    public class LeituraNotificacaoParam
    {
        public short CodigoEstacao { get; set; }
        public int CodigoUsuario { get; set; }
    }
}

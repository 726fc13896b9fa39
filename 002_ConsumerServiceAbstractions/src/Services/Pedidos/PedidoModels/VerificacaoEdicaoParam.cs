/*
 * Holds edit-check options: a flag to ignore a bill request, and an optional number.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class VerificacaoEdicaoParam
    {
        public bool IgnorarSolicitacaoConta { get; set; }
        public int? Numero { get; set; }
    }
}

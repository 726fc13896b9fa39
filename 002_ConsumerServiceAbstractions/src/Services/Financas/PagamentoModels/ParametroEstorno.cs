/*
 * Holds reversal options: the requesting user, flags for removing the receipt and the order's
 * reversal reference, and origin and note texts.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class ParametroEstorno
    {
        public int CodigoUsuario { get; set; }
        public bool RemoverRecebimento { get; set; }
        public bool RemoverReferenciaPedidoEstorno { get; set; }
        public string Origem { get; set; }
        public string Observacao { get; set; }
    }
}


/*
 * Result of a delivery-fee check: the outcome enum, an optional fee code and a message.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    public class VerificacaoTaxaModel
    {
        public ResultadosVerificacaoTaxaEntrega Resultado { get; set; }

        public int? CodigoTaxaEntrega { get; set; }

        public string Mensagem { get; set; }
    }
}

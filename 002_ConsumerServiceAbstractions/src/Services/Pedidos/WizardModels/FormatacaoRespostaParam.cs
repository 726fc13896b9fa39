/*
 * Input for formatting wizard answers: the chosen EscolhaRespostasModel, an integer quantity, the
 * order origin and an optional collaborator code.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.WizardModels
{
    public class FormatacaoRespostaParam
    {
        public int? CodigoColaborador { get; set; }
        public EscolhaRespostasModel Escolha { get; set; }
        public PedidoOrigens Origem { get; set; }
        public int Quantidade { get; set; }
    }
}

/*
 * Describes a new print job by origin, situation and type; the contact code is nullable and stays
 * null unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    public class NovaImpressaoParam
    {
        public int? CodigoContatoLogado { get; set; }
        public OrigensImpressao Origem { get; set; }
        public SituacoesImpressao Situacao { get; set; }
        public TiposImpressao Tipo { get; set; }
    }
}

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    /// <summary>The whole PEDIDOIMPRESSAO row of one print job.</summary>
    public class ImpressaoPedidoDto : ImpressaoPedidoModel
    {
        public int? CodigoContatoLogado { get; set; }
        public string Observacao { get; set; }
    }
}

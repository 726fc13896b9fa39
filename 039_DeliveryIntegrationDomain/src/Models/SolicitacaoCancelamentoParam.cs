namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// A cancellation asked of the platform: the platform's cancellation type and the reason.
    /// </summary>
    public class SolicitacaoCancelamentoParam
    {
        public CancellationType Tipo { get; set; }
        public string Motivo { get; set; }
    }
}

/*
 * Carries the redirect link sent when requesting an integration link.
 */
namespace Consumer.Services.PedidoOnline.Modelos
{
    public class SolicitacaoLinkParam
    {
        public string LinkRedirecionamento { get; set; }
    }
}

/*
 * Redemption request for an order item, with a balance-check flag.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels
{
    public class LancarResgateItemParam
    {
        public int CodigoItemPedido { get; set; }
        public bool ValidarSaldo { get; set; }
    }
}

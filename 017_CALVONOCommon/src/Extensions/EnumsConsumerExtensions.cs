

/*
 * Maps an order origin to the product sales platform: Desktop, ComandaMobile and CardapioDigital
 * get their own platform, and every other origin, including undefined values, falls to Online.
 */
namespace CALVONO.Common.Extensions
{
    public static class EnumsConsumerExtensions
    {
        public static PlataformaVendaProdutos ObterPlataforma(this PedidoOrigens self)
        {
            switch (self)
            {
                case PedidoOrigens.Desktop:
                    return PlataformaVendaProdutos.DesktopPdv;

                case PedidoOrigens.ComandaMobile:
                    return PlataformaVendaProdutos.ComandaMobile;

                case PedidoOrigens.CardapioDigital:
                    return PlataformaVendaProdutos.CardapioDigital;

                default:
                    return PlataformaVendaProdutos.Online;
            }
        }
    }
}

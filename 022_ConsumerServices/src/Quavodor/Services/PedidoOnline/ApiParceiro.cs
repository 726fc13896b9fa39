/*
 * Supplies a fixed short value, 1000, through a static read-only property.
 */
namespace Quavodor.Services.PedidoOnline
{
    public static class ApiParceiro
    {
        public static short CodigoInicialProvider
        {
            get
            {
                return 1000;
            }
        }
    }
}

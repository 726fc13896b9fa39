/*
 * Declares the batch size shared by this service's partial files.
 */
using Consumer.Services.Infra;
using Consumer.Services.Infra.Commands;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Produtos;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService : ServiceUnit, IPedidoService
    {
        /// <summary>
        /// The most order codes sent in one integration JSON query by AdicionarJsonIntegracao.
        /// </summary>
        private const int CodigosPorConsulta = 500;

    }
}

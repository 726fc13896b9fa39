/*
 * Holds an option for validating order edits.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ValidarEdicaoPedidoParam
    {
        /// <summary>
        /// The only constructor takes the flag, so every instance is created with it; the public
        /// setter still lets it change later.
        /// </summary>
        public ValidarEdicaoPedidoParam(bool validarPedidoEmFechamento)
        {
            ValidarPedidoEmFechamento = validarPedidoEmFechamento;
        }

        public bool ValidarPedidoEmFechamento { get; set; }
    }
}

/*
 * Also carries the user, an optional staff member, a machine identifier, a notification flag and
 * the operation origin.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    /// <summary>
    /// Options for joining orders into a destination order.
    /// </summary>
    public class JuncaoParam
    {
        public int NumeroFichas { get; set; }
        public int CodigoUsuario { get; set; }
        public int? CodigoColaborador { get; set; }
        public string IdentificadorMaquina { get; set; }
        /// <summary>
        /// The source order codes are held as an array, which is null unless set.
        /// </summary>
        public int[] CodigosPedidoOrigem { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public Consumer.ServiceAbstractions.Services.All.OrigemOperacao OrigemOperacao { get; set; }

        /// <summary>
        /// The initialiser sets false, which is also the bool default, so leaving this out gives
        /// the same value.
        /// </summary>
        public bool ExcluirPedidoOrigem{ get; set; } = false;
    }
}

/*
 * Holds options for updating an order's staff member, and can be copied with Clone so a variant
 * can be changed without touching the original.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class AtualizacaoColaboradorParam
    {
        public int? CodigoColaborador { get; set; }
        public bool InserirMensagem { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string NomeEstacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the bools and the int? are copied by value, and
        /// reference-type fields, including the string, point to the same objects in both copies; a
        /// string cannot be changed in place, so sharing it does not let one copy alter the other.
        /// </summary>
        public AtualizacaoColaboradorParam Clone()
        {
            return (AtualizacaoColaboradorParam)MemberwiseClone();
        }
    }
}

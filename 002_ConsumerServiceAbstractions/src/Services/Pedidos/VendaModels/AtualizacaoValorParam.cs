/*
 * Holds options for updating an order's values, including item calculation, transaction,
 * notification, logging and edit validation flags.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class AtualizacaoValorParam
    {
        /// <summary>
        /// It is initialised with a new CalculoItensParam, so it is not null unless a caller sets
        /// null; in that default, Calcular is false and InseridosPartirDe is null.
        /// </summary>
        public CalculoItensParam CalculoItens { get; set; } = new CalculoItensParam();
        public bool IniciarTransacao { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string NomeEstacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        public bool RegistrarLogsInfo { get; set; }
        public bool ValidarEdicao { get; set; }
    }
}

/*
 * Holds everything needed to open an order: its type and origin, who opens it, the client, the
 * table or tab, the service fee and labels.
 */
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class NovoPedidoParam
    {
        /// <summary>
        /// The flag to fetch the service fee and PercentualTaxaServico are separate inputs; the
        /// percentage is nullable and stays null unless set.
        /// </summary>
        public bool BuscarTaxaServico { get; set; }
        public int? CodigoCliente { get; set; }
        public int? CodigoColaborador { get; set; }
        public int CodigoUsuario { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string MaquinaId { get; set; }
        public string NomeEstacao { get; set; }
        /// <summary>
        /// The table number is a short?, so it holds at most 32767, while the table-or-tab number
        /// below is an int?; both are null unless set.
        /// </summary>
        public short? NumeroMesa { get; set; }
        public int? NumeroMesaComanda { get; set; }
        public string Observacao { get; set; }
        public PedidoOrigens Origem { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        public decimal? PercentualTaxaServico { get; set; }
        public int QtdPessoas { get; set; }
        public int? Senha { get; set; }
        public string Tag { get; set; }
        public PedidosTipo Tipo { get; set; }
    }
}

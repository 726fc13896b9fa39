/*
 * Holds a flat history record of one order, joining client, address, delivery, fiscal note,
 * payment, campaign and money data. Descriptive fields such as Status, Tipo and Origem arrive as
 * strings rather than enums. Money values and the optional times and numbers are nullable.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoHistoricoInfo
    {
        public DateTime AbertoEm { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public int Codigo { get; set; }
        /// <summary>
        /// The cash register codes and the payment method descriptions each arrive as one string,
        /// not as a list.
        /// </summary>
        public string CodigosCaixa { get; set; }
        public string ComentarioAtendimentoQrCode { get; set; }
        public string DescricaoTipoEntrega { get; set; }
        public string DescricoesFormaPagamento { get; set; }
        public string DisplayId { get; set; }
        public string Endereco { get; set; }
        public DateTime? EntregaPrevistaEm { get; set; }
        public bool Excluido { get; set; }
        public DateTime? FechadoEm { get; set; }
        /// <summary>
        /// The NF fields hold the fiscal note's issue time, number and series; the number and
        /// series are strings.
        /// </summary>
        public DateTime? NFDataHoraEmissao { get; set; }
        public string NFNumero { get; set; }
        public string NFSerie { get; set; }
        public string NomeCliente { get; set; }
        public string NomeColaborador { get; set; }
        public string NomeCupom { get; set; }
        public string NomeUsuarioCriador { get; set; }
        /// <summary>
        /// Nota is a plain int, 0 when unset, unlike the nullable Nota in
        /// PedidoHistoricoClienteModel; NotaEmitida is separate text.
        /// </summary>
        public int Nota { get; set; }
        public string NotaEmitida { get; set; }
        public int? Numero { get; set; }
        public string Observacao { get; set; }
        public string ObservacaoDelivery { get; set; }
        public string OperadorLogistico { get; set; }
        public string Origem { get; set; }
        public string OriginalId { get; set; }
        public int? Senha { get; set; }
        public string Status { get; set; }
        public string Telefone { get; set; }
        public string Tipo { get; set; }
        public decimal? TotalPago { get; set; }
        public string UF { get; set; }
        /// <summary>
        /// Holds the UTM source, medium and campaign of the order as strings.
        /// </summary>
        public string UtmCampaign { get; set; }
        public string UtmMedium { get; set; }
        public string UtmSource { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? ValorIva { get; set; }
        public decimal? ValorOperadorLogistico { get; set; }
        public decimal? ValorServico { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public decimal? ValorTroco { get; set; }
    }
}

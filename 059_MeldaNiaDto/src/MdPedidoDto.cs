using System;
using System.Collections.Generic;

namespace MeldaNia.Dto
{
    /// <summary>
    /// An order placed on the establishment's MeldaNia menu, as the platform sends it: the
    /// customer, the delivery address, the items, the payments and the values.
    /// </summary>
    public class MdPedidoDto
    {
        public long Codigo { get; set; }
        public Guid CodigoGuid { get; set; }
        public string ShortId { get; set; }
        public int CodigoStatus { get; set; }
        public long CodigoConsumidor { get; set; }
        public int? CodigoTipoEntrega { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
        public int? CodigoCupom { get; set; }
        public string CPFNotaFiscal { get; set; }
        public string Observacao { get; set; }
        public DateTime DataInsert { get; set; }
        public DateTime? DataEfetuado { get; set; }
        public DateTime? DataEntregaPrevista { get; set; }
        public DateTime? DataHoraAgendado { get; set; }
        public decimal ValorItens { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal? ValorCupom { get; set; }
        public decimal? ValorCashback { get; set; }
        public decimal? ValorDescontoEntrega { get; set; }
        public decimal ValorTotal { get; set; }
        public MdClienteDto MdClienteDto { get; set; }
        public MdEnderecoEntregaDto MdEnderecoEntregaDto { get; set; }
        public MdPedidoUtmDto MdPedidoUtmDto { get; set; }
        public List<MdPedidoItemDto> MdItensDto { get; set; }
        public List<MdPagamentoDto> MdPagamentosDto { get; set; }
    }

    /// <summary>The customer of a MeldaNia order.</summary>
    public class MdClienteDto
    {
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Telefone01 { get; set; }
        public string Telefone02 { get; set; }
        public string DocumentoPrincipal { get; set; }
        public string DocumentoSecundario { get; set; }
        public DateTime? DataNascimentoAbertura { get; set; }
        public MdEnderecoEntregaDto MdEnderecoPrincipalDto { get; set; }
    }

    /// <summary>An address of a MeldaNia customer; the manual coordinates win over the geocoded ones.</summary>
    public class MdEnderecoEntregaDto
    {
        public string EndLogradouro { get; set; }
        public string EndNumero { get; set; }
        public string EndComplemento { get; set; }
        public string EndBairro { get; set; }
        public string EndCidade { get; set; }
        public string EndEstado { get; set; }
        public string EndCep { get; set; }
        public string EndReferencia { get; set; }
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public double? LatManual { get; set; }
        public double? LonManual { get; set; }
    }

    /// <summary>Campaign tags (UTM) of the visit that produced the order.</summary>
    public class MdPedidoUtmDto
    {
        public string Source { get; set; }
        public string Medium { get; set; }
        public string Campaign { get; set; }
    }
}

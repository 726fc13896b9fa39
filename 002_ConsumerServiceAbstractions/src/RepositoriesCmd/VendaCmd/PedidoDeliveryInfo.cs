/*
 * Flat read model of one order with its delivery data: state flags, customer, address, courier,
 * step timestamps, payment text and totals. Some facts are held twice, as text and as an enum from
 * CALVONO.Common (Origem/OrigemEnum, TipoEntrega/TipoEntregaEnum). Nothing here keeps each pair in
 * step.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class PedidoDeliveryInfo
    {
        public bool Aberto { get; set; }
        public bool Agendado { get; set; }
        public int? ClienteCodigo { get; set; }
        public string ClienteNome { get; set; }
        public string ClienteTelefone { get; set; }
        public int Codigo { get; set; }
        public int? CodigoGrupoEntrega { get; set; }
        public bool ContaSolicitada { get; set; }
        /// <summary>
        /// DataAbertura is a non-nullable DateTime, so when unset it reads DateTime.MinValue, while
        /// the exclusion and closing times below stay null.
        /// </summary>
        public DateTime DataAbertura { get; set; }
        public DateTime? DataExclusao { get; set; }
        public DateTime? DataFechamento { get; set; }
        public string DisplayId { get; set; }
        public string EndBairro { get; set; }
        public string EndCep { get; set; }
        public string EndCidade { get; set; }
        public string EndComplemento { get; set; }
        public string EndEndereco { get; set; }
        /// <summary>
        /// Coordinates are nullable doubles, so an address with no location carries null rather
        /// than zero.
        /// </summary>
        public double? EndLat { get; set; }
        public double? EndLon { get; set; }
        public string EndNumero { get; set; }
        public string EndReferencia { get; set; }
        public string EndUf { get; set; }
        public int? EntregadorCodigo { get; set; }
        public string EntregadorNome { get; set; }
        /// <summary>
        /// Like the other step timestamps (preparation, pickup, out for delivery), these are
        /// nullable, and null means no time has been recorded.
        /// </summary>
        public DateTime? EntregaPrevistaEm { get; set; }
        public DateTime? EntregueEm { get; set; }
        public string FormasPagamento { get; set; }
        public int Numero { get; set; }
        public string Observacao { get; set; }
        public string Origem { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
        public DateTime? PreparoIniciadoEm { get; set; }
        public DateTime? PreparoPrevistoEm { get; set; }
        public DateTime? ProntoParaRetiradaEm { get; set; }
        public string ProviderName { get; set; }
        public DateTime? RetiradaPrevistaEm { get; set; }
        public DateTime? RetiradoEm { get; set; }
        public DateTime? SaiuEntregaEm { get; set; }
        public int? Senha { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// TaxaEntrega is non-nullable and defaults to 0, whereas the three totals below are
        /// nullable decimals.
        /// </summary>
        public decimal TaxaEntrega { get; set; }
        public string TipoEntrega { get; set; }
        public EntregaTipos TipoEntregaEnum { get; set; }
        public PedidosTipo TipoEnum { get; set; }
        public decimal? TotalDesconto { get; set; }
        public decimal? TotalItens { get; set; }
        public decimal? TotalPedido { get; set; }
    }
}

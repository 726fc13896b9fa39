/*
 * Serves as the base of PedidoDto, PedidoResumoModel and PedidoVisaoModel, so a field added here
 * appears in all three.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    /// <summary>
    /// What every view of an order shares: state, origin, times and the people involved.
    /// </summary>
    public class PedidoBase
    {
        public DateTime AbertoEm { get; set; }
        public bool Ativo { get; set; }
        /// <summary>
        /// Duracao and DuracaoTexto are set independently; nothing here derives the text from the
        /// span, so callers must keep the two in step.
        /// </summary>
        public TimeSpan Duracao { get; set; }
        public string DuracaoTexto { get; set; }
        public bool EmFechamento { get; set; }
        /// <summary>
        /// The deletion and closing times are nullable and stay null unless set.
        /// </summary>
        public DateTime? ExcluidoEm { get; set; }
        public DateTime? FechadoEm { get; set; }
        public string NomeColaborador { get; set; }
        public string NomeUsuarioCriador { get; set; }
        public string Observacao { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
        public int QuantidadePessoas { get; set; }
        public PedidoSituacoes SituacaoEnum { get; set; }
        public PedidosTipo TipoEnum { get; set; }
    }
}

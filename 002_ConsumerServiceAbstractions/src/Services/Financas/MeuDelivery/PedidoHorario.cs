/*
 * PedidoHorario is a single order row with its date, day name, day sort order and an hour range
 * given as ints. AnaliseTemporalPainel gathers totals per weekday and per hour range in
 * string-keyed dictionaries, along with overall totals and the best day and best hour range.
 * DiaSemanaInfo and HorarioInfo count orders, value and days with sales, and HorarioInfo adds
 * averages. MelhorDiaInfo and MelhorHorarioInfo describe the winning entry. None of these types
 * computes anything itself: every total, average and percentage is set by the code that fills
 * them.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class PedidoHorario
    {
        public int Codigo { get; set; }
        public decimal? ValorTotal { get; set; }
        public DateTime Data { get; set; }
        public string NomeDia { get; set; }
        public int OrderDia { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFim { get; set; }
    }

    public class AnaliseTemporalPainel
    {
        /// <summary>
        /// Both dictionaries start empty, so filling code can add keys without creating the
        /// dictionary first.
        /// </summary>
        public Dictionary<string, DiaSemanaInfo> PedidosPorDia { get; set; } = new Dictionary<string, DiaSemanaInfo>();
        public Dictionary<string, HorarioInfo> PedidosPorHorario { get; set; } = new Dictionary<string, HorarioInfo>();
        public int TotalGeralPedidos { get; set; }
        public decimal? TotalGeralValor { get; set; }
        public int TotalDiasComVendas { get; set; }

        /// <summary>
        /// These have no initializer, unlike the dictionaries, so they stay null until assigned.
        /// </summary>
        public MelhorDiaInfo MelhorDia { get; set; }
        public MelhorHorarioInfo MelhorHorario { get; set; }
    }

    /// <summary>
    /// OrderDia carries a sort position because the dictionary keys are strings and give no weekday
    /// order.
    /// </summary>
    public class DiaSemanaInfo
    {
        public int OrderDia { get; set; }
        public int TotalPedidos { get; set; }
        public decimal? ValorTotal { get; set; }
        public int DiasComVendas { get; set; }
    }

    public class MelhorDiaInfo
    {
        public string Dia { get; set; }
        public int TotalPedidos { get; set; }
        public decimal? TotalValor { get; set; }
        public int DiasComIncidencia { get; set; }
    }

    public class HorarioInfo
    {
        public int TotalPedidos { get; set; }
        public decimal? ValorTotal { get; set; }
        public int DiasComVendas { get; set; }
        public decimal MediaPedidos { get; set; }
        public decimal MediaValor { get; set; }
    }

    public class MelhorHorarioInfo
    {
        public string FaixaHoraria { get; set; }
        public int TotalPedidos { get; set; }
        public decimal? TotalValor { get; set; }
        public int DiasComIncidencia { get; set; }
        public decimal PercentualIncidencia { get; set; }
        public decimal MediaPedidosPorDia { get; set; }
    }
}

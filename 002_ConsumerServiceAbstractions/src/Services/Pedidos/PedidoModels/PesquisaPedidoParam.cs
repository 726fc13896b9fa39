/*
 * Holds order search options: start dates, a period, a situation, a type, generic filters, code
 * ordering and a row limit. OrderCodigo holds its enum's zero value unless set, while Take and
 * Tipo are nullable.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common;
using CALVONO.Common.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PesquisaPedidoParam
    {
        public DateTime? AberturaPartirDe { get; set; }
        public DateTime? FechamentoPartirDe { get; set; }
        public List<IFilterItem> Filtros { get; set; }
        public SortDirections OrderCodigo { get; set; }
        public Intervalo<DateTime> Periodo { get; set; }
        public SituacoesPedidoParam Situacao { get; set; }
        public int? Take { get; set; }
        public PedidosTipo? Tipo { get; set; }
    }
}

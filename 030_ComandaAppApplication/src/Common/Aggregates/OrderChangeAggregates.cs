/*
 * Describes one order change: its code, the kind of change, its origin, an optional station name
 * and an optional order type.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Common.Aggregates;

public class OrderChangeAggregates
{
    public int Codigo { get; set; }
    public OrderChanges Alteracao { get; set; }
    public OperationOrigin Origem { get; set; }
    public string? NomeEstacao { get; set; }
    public OrderTypes? Tipo { get; set; }
}

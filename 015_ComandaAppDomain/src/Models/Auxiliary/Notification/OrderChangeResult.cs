/*
 * Records a change to one order, identified by Codigo, with its OrderChanges kind,
 * OperationOrigin, NomeEstacao and optional order type.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Auxiliary.Notification;

public class OrderChangeResult
{
    public int Codigo { get; set; }
    public OrderChanges Alteracao { get; set; }
    public OperationOrigin Origem { get; set; }
    public string NomeEstacao { get; set; }
    public OrderTypes? Tipo { get; set; }
}

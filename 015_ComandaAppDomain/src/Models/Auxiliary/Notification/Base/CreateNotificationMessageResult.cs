/*
 * Bundles an OrderChanges value, an OperationOrigin and the NomeEstacao string, plus an order type
 * and order code that may be null.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Auxiliary.Notification.Base;

public class CreateNotificationMessageResult
{
    public OrderChanges Alteracao { get; set; }
    public OperationOrigin OrigemOperacao { get; set; }
    public string NomeEstacao { get; set; }
    public OrderTypes? Tipo { get; set; }
    public int? CodigoPedido { get; set; }
}

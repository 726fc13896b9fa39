namespace MeldaNia.Common
{
    /// <summary>
    /// Status of an order on MeldaNia: waiting, taken or refused by the establishment, then
    /// accepted, out for delivery and delivered (the value is what the platform's status API takes).
    /// </summary>
    public enum MdPedidoStatusEnum
    {
        Pendente,
        Atendido,
        Recusado,
        ACEITO,
        SAIU_PARA_ENTREGA,
        ENTREGUE
    }
}

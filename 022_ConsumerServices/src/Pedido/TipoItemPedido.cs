namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Order item type (ITENSPEDIDO.CODIGOITEMPEDIDOTIPO) of the services inside a recharge
    /// package; the code follows those of CALVONO.Common.PedidoItemTipos.
    /// </summary>
    public enum TipoItemPedido
    {
        ServicosPacoteRecarga = 9
    }
}

namespace Consumer.ServiceAbstractions.Commom
{
    /// <summary>
    /// Which children of an order item to list: the fixed ones (Certo) or the optional ones.
    /// </summary>
    public enum TiposItemFilho
    {
        Certo,
        Opcional
    }
}

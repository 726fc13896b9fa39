namespace MelvoLix.NFe
{
    /// <summary>
    /// Byte-backed; member values 0 and 1 are the stored codes.
    /// </summary>
    public enum IndicadoresOperacaoConsumidor : byte
    {
        /// <summary>
        /// Normal
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Consumidor final
        /// </summary>
        ConsumidorFinal = 1
    }
}

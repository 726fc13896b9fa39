namespace Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels
{
    /// <summary>
    /// Valores de filtro do tipo data
    /// </summary>
    public enum FiltroDataEnum
    {
        /// <summary>
        /// Filtra pela data de recebimento
        /// </summary>
        DataRecebimento = 0,

        /// <summary>
        /// Filtra pela data de crédito
        /// </summary>
        DataCredito = 1,

        /// <summary>
        /// Filtra pela data de abertura do pedido
        /// </summary>
        DataAberturaPedido = 2,

        /// <summary>
        /// Filtra pela data de emissão da nota
        /// </summary>
        DataEmissaoNota = 3,
    }
}

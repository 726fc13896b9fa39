namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    /// <summary>
    /// Explicit short values. Renumbering them changes what stored values mean.
    /// </summary>
    public enum SituacoesImpressao : short
    {
        Cancelado = 0,
        Cadastrado = 1,
        Autorizado = 2,
        Processado = 3,
        // Other names the order services use for the same stored values.
        NaoIniciado = Cadastrado,
        Concluido = Processado
    }
}

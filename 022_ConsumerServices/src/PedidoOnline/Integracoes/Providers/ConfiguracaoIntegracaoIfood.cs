namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// The iFood integration in use, as the iFood provider last loaded it: version 2 goes through
    /// the DeliveryHub with an access token; version 1 kept the store's iFood user and password in
    /// the parameters.
    /// </summary>
    public static class ConfiguracaoIntegracaoIfood
    {
        /// <summary>True once the iFood provider has loaded a DeliveryHub access token.</summary>
        public static bool IntegracaoIfoodV2 { get; internal set; }
    }
}

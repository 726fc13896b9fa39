namespace Consumer.ServiceAbstractions.Services.PedidosOnline
{
    /// <summary>
    /// Getter-only properties, so callers cannot reassign these names or the starting code of 1000
    /// for custom delivery providers.
    /// </summary>
    public static class ContantesPedidoOnline
    {
        /// <summary>
        /// Provider do Meldania
        /// </summary>
        public static string ProviderNameMeldaNia { get { return "MeldaNia"; } }

        /// <summary>
        /// Provider do iFood
        /// </summary>
        public static string ProviderNameIFood { get { return "iFood"; } }

        /// <summary>
        /// Código inicial do delivery customizado
        /// </summary>
        public static int CodigoInicialProviderDeliveryCustom { get { return 1000; } }
    }
}

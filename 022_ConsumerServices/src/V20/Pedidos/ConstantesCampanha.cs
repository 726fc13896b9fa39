namespace Consumer.Services.V20.Pedidos
{
    internal static class ConstantesCampanha
    {
        /// <summary>Suffix of the name of an item won in a campaign, as the order screens show it.</summary>
        public const string Ganhou = " (ganhou)";
    }
}

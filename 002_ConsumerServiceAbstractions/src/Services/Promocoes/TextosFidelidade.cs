namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>Texts the loyalty campaign rows (CAMPANHA.STATUS) are stored with.</summary>
    public static class TextosFidelidade
    {
        /// <summary>Status of a running campaign (the same text ComandaApp reads).</summary>
        public const string CampanhaAtiva = "Ativa";
        /// <summary>TIPO of a cashback campaign.</summary>
        public const string CampanhaCashback = "Cashback";
    }
}

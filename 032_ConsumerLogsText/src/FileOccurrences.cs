namespace Consumer.Logs.Text
{
    /// <summary>
    /// Controls how the provider chooses file names; only Daily and Monthly are recalculated on every
    /// preparation.
    /// </summary>
    public enum FileOccurrences
    {
        /// <summary>Criar um arquivo se ele não existe.</summary>
        One = 0,

        /// <summary>Criar um arquivo diário. Este é igual ao One com a data no nome.</summary>
        Daily,

        /// <summary>Criar um arquivo de forma instantânea. Este provedor gera um arquivo novo pelo nome.</summary>
        Momentum,

        /// <summary>Criar um arquivo mensal. Este é igual ao One com o ano e o mês no nome.</summary>
        Monthly
    }
}

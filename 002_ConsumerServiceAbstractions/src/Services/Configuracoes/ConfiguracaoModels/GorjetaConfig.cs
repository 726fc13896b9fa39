namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Tip settings. Ativo is read from the TOTEM key.
    /// </summary>
    public class GorjetaConfig
    {
        /// <summary>
        /// TOTEM/ATIVO
        /// </summary>
        public bool Ativo { get; set; }

        /// <summary>
        /// consumer/PRODUTO_GORJETA, PRODUTO
        /// </summary>
        public int? CodigoProdutoGorjeta { get; set; }

        /// <summary>
        /// consumer/PRODUTO_GORJETA_EXCEDENTE, PRODUTO
        /// </summary>
        public int? CodigoProdutoGorjetaExcedente { get; set; }

        /// <summary>
        /// consumer, LIMIT_PORC_GORJETA, LIMIT_PORC
        /// </summary>
        public int LimitePercentualGorjeta { get; set; }
    }
}

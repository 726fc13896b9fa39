namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Order ticket number settings.
    /// </summary>
    public class PedidoSenhaConfig
    {
        /// <summary>
        /// CONSUMER/UTILIZA_SENHA
        /// </summary>
        public bool UtilizaSenha { get; set; }

        /// <summary>
        /// CONSUMER/NUM_INI_SENHA
        /// </summary>
        public int NumeroInicial { get; set; }

        /// <summary>
        /// CONSUMER/NUM_ATUAL_SENHA
        /// </summary>
        public int? NumeroAtual { get; set; }

        /// <summary>
        /// CONSUMER/MODULO_SENHA
        /// </summary>
        public string ModulosSenha { get; set; }

        /// <summary>
        /// Per-module flags kept next to the ModulosSenha string; nothing here keeps the two in
        /// step.
        /// </summary>
        public bool ModuloCaixa { get; set; }
        public bool ModuloBalcao { get; set; }
        public bool ModuloDelivery { get; set; }
        public bool ModuloMesasComandas { get; set; }

        /// <summary>
        /// CONSUMER/CUPOM_SENHA
        /// </summary>
        public bool Cupom { get; set; }

        /// <summary>
        /// CONSUMER/CUPOM_SENHA_NF
        /// </summary>
        public bool CupomNF { get; set; }

        /// <summary>
        /// CONSUMER, USA_NFCE_SENHA
        /// </summary>
        public bool UtilizaNfce { get; set; }
    }
}

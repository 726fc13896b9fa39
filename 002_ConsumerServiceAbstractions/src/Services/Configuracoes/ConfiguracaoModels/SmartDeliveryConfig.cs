namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Smart delivery grouping settings. Units come from the names: minutes, seconds and meters.
    /// </summary>
    public class SmartDeliveryConfig
    {
        /// <summary>
        /// Consumer - SMARTDELIVERY_ATIVO,ATIVO
        /// </summary>
        public bool Ativo { get; set; }

        /// <summary>
        /// Consumer - SD_TEMPO,MINUTOS
        /// </summary>
        public int TempoLimiteEmMinutos { get; set; }

        /// <summary>
        /// Consumer - SD_AUTO_AGRUP,APOS_SELEC
        /// </summary>
        public int AutoAgrupamentoAposSelecionar { get; set; }

        /// <summary>
        /// Consumer - SD_ATUALIZA_TELA,SEGUNDOS
        /// </summary>
        public int TempoAtualizacaoEmSegundos { get; set; }

        /// <summary>
        /// mapaentrega_template_pin, CONTEUDO,"<svg width="40" height="52" viewBox="0 0 40 52" fill="none" xmlns="http://www.w3.org/2000/svg">..."
        /// </summary>
        public string PinSizeSd { get; set; }

        /// <summary>
        /// Consumer - SD_GRUPO_SUGERIR, SUGERIR_POR
        /// </summary>
        public string GrupoSugerirPor { get; set; }

        /// <summary>
        /// Consumer - SD_GRUPO_DIST_MAX,METROS
        /// </summary>
        public int GrupoDistanciaMaximaEmMetros { get; set; }

        /// <summary>
        /// Consumer - SD_GRUPO_DIST_UNIFICA,METROS
        /// </summary>
        public int GrupoDistanciaUnificarEmMetros { get; set; }

        /// <summary>
        /// Consumer - SD_GRUPO_QTD_PEDIDOS,PADRAO
        /// </summary>
        public int GrupoQtdPedidosPadrao { get; set; }
        public bool VersaoV2 { get; set; }
        public string MomentoImpressao { get; set; }
    }
}

using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Printer settings for this machine.
    /// </summary>
    public class ImpressaoLocalConfig
    {
        /// <summary>
        /// CONSUMER/ID_MAQUINA
        /// </summary>
        public string MaquinaID { get; set; }

        /// <summary>
        /// TPLOCAL/ColunasImpressao_80mm
        /// </summary>
        public int ColunasImpressao { get; set; }

        /// <summary>
        /// tplocal/TamanhoFonteRecibo (Default)
        /// 8, 9, 10, 11, 12
        /// </summary>
        public string TamanhoFonte { get; set; }

        /// <summary>
        /// tplocal/QuebraCupom , 
        /// </summary>
        public int QuebraLinhaFinal { get; set; }

        /// <summary>
        /// tplocal/TipoFonteRecibo (Default: Courier New)
        /// Courier New, Arial, Lucida Console
        /// </summary>
        public string Fonte { get; set; }

        /// <summary>
        /// CONSUMER
        /// IMPRESSORA_PADRAO
        /// </summary>
        public string Impressora { get; set; }

        /// <summary>
        /// CONSUMER
        /// IMPRIMIR_SOMENTE_TEXTO
        /// </summary>
        public bool SomenteTexto { get; set; }

        /// <summary>
        /// CONSUMER
        /// UTILIZAR_CUPOM_DELIVERY
        /// </summary>
        public bool UsarNovoCupom { get; set; }


        /// <summary>
        /// CONSUMER
        /// IMAGEM_LOGO_CUPOM_ESTAB
        /// </summary>
        public byte[] Logo { get; set; }

        /// <summary>
        /// CONSUMER
        /// IMPRIMIR_PEDIDO_AUTOMATICO
        /// </summary>
        public bool AutoImprimeCozinha { get; set; }

        public bool IsImpressora80mm
        {
            get
            {
                // 62 or more columns counts as 80 mm; for example 48 columns gives false.
                if(ColunasImpressao >= 62)
                    return true;
                return false;
            }
        }
    }
}

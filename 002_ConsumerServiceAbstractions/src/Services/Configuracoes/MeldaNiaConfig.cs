namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
    /// <summary>
    /// Configurações de integração com o MeldaNia
    /// </summary>
    public class MeldaNiaConfig
    {
        /// <summary>
        /// meldania.menu_versoes
        /// 3 - New API
        /// 2 - API Legado
        /// 1 - API Versão 1
        /// 0 - Desativada
        /// </summary>
        public short? MeldaniaVersao { get; set; }

        /// <summary>
        /// MD_CARDAPIO
        /// </summary>
        public int CodigoCardapio { get; set; }

        /// <summary>
        /// MD_ENDERECO
        /// </summary>
        public string Endereco { get; set; }

        /// <summary>
        /// Only versions 1 and 2 give true. Version 3, version 0 and null all fall to the default
        /// and give false.
        /// </summary>
        public bool UseNewApiCurrent
        {
            get
            {
                switch (MeldaniaVersao)
                {
                    case 1:
                        return true;
                    case 2:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}

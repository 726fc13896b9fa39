/*
 * Holds the self-service kiosk settings: activation, the user it runs under, colour, theme,
 * welcome text and mode. It also holds the dine-in and takeaway options, consumption ticket
 * printing, accepted payment types and card brands, which customer details are asked for, and
 * whether the promotions category is shown.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class TotemConfig
    {
        /// <summary>
        /// CONSUMER/TOTEM_ATIVO 
        /// </summary>
        public bool TotemAtivo { get; set; }
        public int TotemUsuario { get; set; }
        public string TotemCorDestaque { get; set; }
        public string TotemTema { get; set; }
        public string TotemBoasVindas { get; set; }
        public string TotemModo { get; set; }
        public bool TotemComerAqui { get; set; }
        public bool TotemParaViagem { get; set; }
        public bool TotemImprimirFichasConsumacao { get; set; }
        public string TotemBandeirasSelecionadas { get; set; }
        public bool TotemAtivarDebito { get; set; }
        public bool TotemAtivarCredito { get; set; }
        public bool TotemAtivarAlimentacao { get; set; }
        public bool TotemAtivarRefeicao { get; set; }
        public bool TotemAtivarPix { get; set; }

        /// <summary>
        /// These fields come in pairs: the Solicitar flag asks for a detail and its Obrigatorio
        /// partner makes an answer required. Nothing in this class ties one flag of a pair to the
        /// other.
        /// </summary>
        public bool TotemSolicitarNome                { get; set; }
        public bool TotemNomeObrigatorio              { get; set; }
        public bool TotemSolicitarTelefone            { get; set; }
        public bool TotemTelefoneObrigatorio          { get; set; }
        public bool TotemSolicitarDocumento           { get; set; }
        public bool TotemDocumentoObrigatorio         { get; set; }
        public bool TotemExibirCategoriaPromo         { get; set; }
    }
}
